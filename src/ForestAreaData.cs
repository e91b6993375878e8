/// <summary>
/// Saved progress for one forest area.
/// </summary>
public class ForestAreaData
{
    /// <summary>
    /// 區域ID
    /// </summary>
    public string ID;
    public bool Unlock;

    /// <summary>
    /// 探索進度
    /// </summary>
    public int ExploreProgress;
}
