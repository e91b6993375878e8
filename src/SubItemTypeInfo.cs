/// <summary>
/// 物品子类型信息
/// </summary>
public struct SubItemTypeInfo
{
    /// <summary>
    /// ParentType holds a type ID as an int, not a reference to another SubItemTypeInfo.
    /// </summary>
    public int ID;
    /// <summary>
    /// 父类型ID
    /// </summary>
    public int ParentType;
    public int NameID;
}
