/// <summary>
/// 装备类型信息, indexed by the item's EquipType property.
/// </summary>
public class EquipmentTypeInfo
{
    public int nameID;
    public int ShowFormatTextID;
    public int Position;
    public float AtkFactor;
}
