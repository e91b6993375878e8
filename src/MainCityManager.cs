/// <summary>
/// 主城管理器
/// </summary>
public class MainCityManager : SingletonMonoBehaviour<MainCityManager>
{
    /// <summary>
    /// Public get and set; this class itself never reads or changes it.
    /// </summary>
    public bool IsInMainCity { get; set; }

    public override void Init()
    {
    }
}
