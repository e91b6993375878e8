/// <summary>
/// 物品类型信息
/// </summary>
public class ItemTypeInfo
{
    public int ID;
    public int NameID;
}
