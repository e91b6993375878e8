/*
 * Bit-flag kinds of move attack: weapon 1, unarmed 2 and special 4, so one value can combine
 * several.
 */
using System.ComponentModel;

/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum MartialMovesAttackType
{
    [Description("武器攻击")]
    WeaponAttack                      = 1 << 0,
    [Description("拳脚攻击")]
    UnarmedAttack                     = 1 << 1,
    [Description("特殊攻击")]
    SpecialAttack                     = 1 << 2,
}
