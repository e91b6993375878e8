/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum QualityEffect
{
    /// <summary>
    /// The implicit values 0 to 2 are saved, so append new effects only.
    /// </summary>
    WeaponAttack,
    WeaponDurability,
    Value
}
