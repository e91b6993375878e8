/// <summary>
/// 对战记录占位符
/// </summary>
public enum RecordPlaceHolder
{
    /// <summary>
    /// Implicit values run from Attacker 0 to SpecialDamage 8.
    /// </summary>
    Attacker,
    Defender,
    AtkWeapon,
    BodyPart,
    DefWeapon,
    RecoverHP,
    PhysicalDamage,
    ForceDamage,
    SpecialDamage,
}
