/// <summary>
/// 境界的结构
/// </summary>
public struct MartialSkillRankData
{
    /// <summary>
    /// A struct, so assignment copies it and changes to a copy stay local.
    /// </summary>
    public int NameID;                  // 名字文本ID
    public int MaxLevel;                // 境界上限
    public double PracticeFactor;       // 修炼效率系数
}
