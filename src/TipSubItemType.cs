/// <summary>
/// 提示类型的二次划分
/// </summary>
public enum TipSubItemType
{
    None,
    Character,
    Building,
    /// <summary>
    /// Count equals 3, including None.
    /// </summary>
    Count
}
