/// <summary>
/// Sorts character properties into five categories with display descriptions, numbered 0 to 4 from
/// Common through BattleDefence.
/// </summary>
public enum ChrPropertyCategory
{
    [System.ComponentModel.Description("一般属性")]
    Common = 0,

    [System.ComponentModel.Description("天赋属性")]
    Talent,

    [System.ComponentModel.Description("工作属性")]
    Work,

    [System.ComponentModel.Description("攻击属性")]
    BattleAttack,

    [System.ComponentModel.Description("防御属性")]
    BattleDefence
}
