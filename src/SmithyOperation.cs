/// <summary>
/// 锻造操作
/// </summary>
public struct SmithyOperation
{
    /// <summary>
    /// A struct; NameID and DescID are int IDs, not the texts themselves.
    /// </summary>
    public int NameID;//名字
    public int DescID;      // 描述
    public int StaminaCost; // 体力消耗
}
