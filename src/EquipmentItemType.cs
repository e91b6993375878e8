/// <summary>
/// The equipment types, as the EquipType property and the equipment type table number them.
/// </summary>
public enum EquipmentItemType
{
    Cloth = 0,
    Helmet = 1,
    Fist = 2,
    Sword = 3,
    Blade = 4,
    Staff = 5,
    PendantAdornment = 6,
}
