/// <summary>
/// Equipment property names as the martial moves check them.
/// </summary>
public class EquipProperty
{
    public enum EquipmentType
    {
        Fist = EquipmentItemType.Fist,
        Sword = EquipmentItemType.Sword,
        Blade = EquipmentItemType.Blade,
        Staff = EquipmentItemType.Staff,
    }
}
