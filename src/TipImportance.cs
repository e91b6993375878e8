/// <summary>
/// 提示重要程度
/// </summary>
public enum TipImportance
{
    /// <summary>
    /// Numbered by position, from Low 0 through High 2.
    /// </summary>
    Low,
    Middle,
    High,
}
