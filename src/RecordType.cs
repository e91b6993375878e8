/// <summary>
/// 记录分类枚举
/// </summary>
public enum RecordType
{
    /// <summary>
    /// Numbered by position, from System 0 through Quest 6.
    /// </summary>
    System,
    School,
    Rumor,
    UseItem,
    Travel,
    Weather,
    Quest,
}
