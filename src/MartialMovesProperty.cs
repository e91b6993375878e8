/*
 * Indexes of the properties a martial move carries, each labelled by a Description and tagged by a
 * MartialMovesProperty attribute, followed by a separate ordering list and the move kinds. Values
 * 0 to 17 have no gaps, so Count equals the number of properties.
 */
using System.ComponentModel;
// 招式属性
public enum MartialMovesProperty
{
    [Description("基础精准")]
    [MartialMovesProperty(true)]
    Hit                              = 0,
    [Description("基础破招")]
    [MartialMovesProperty(true)]
    PoZhao                           = 1,
    [Description("基础破气")]
    [MartialMovesProperty(true)]
    ForcePenetration                 = 2,
    [Description("外功发挥")]
    [MartialMovesProperty(true)]
    AtkFactor                        = 3,
    [Description("内功发挥")]
    [MartialMovesProperty(true)]
    ForceFactor                      = 4,
    [Description("靠近时间")]
    [MartialMovesProperty(true)]
    ForwardDuration                  = 5,
    [Description("离开时间")]
    [MartialMovesProperty(true)]
    LeaveDuration                    = 6,
    [Description("目标偏移")]
    [MartialMovesProperty(true)]
    TargetOffest                     = 7,
    [Description("释放偏移")]
    [MartialMovesProperty(true)]
    CastOffset                       = 8,
    [Description("击退偏移")]
    [MartialMovesProperty(true)]
    KnockbackOffset                  = 9,
    [Description("冷却回合")]
    [MartialMovesProperty(true)]
    CDTime                           = 10,
    [Description("内力消耗")]
    [MartialMovesProperty(true)]
    MPCost                           = 11,
    [Description("气势消耗")]
    [MartialMovesProperty(true)]
    SPCost                           = 12,
    /// <summary>
    /// TargetType through BodyHurtAnimType are the only entries tagged false; MoveSlow after them
    /// is tagged true again.
    /// </summary>
    [Description("目标类型")]
    [MartialMovesProperty(false)]
    TargetType                       = 13,
    [Description("施法位置")]
    [MartialMovesProperty(false)]
    CastPosition                     = 14,
    [Description("后续招式")]
    [MartialMovesProperty(false)]
    NextMove                         = 15,
    [Description("受伤动画")]
    [MartialMovesProperty(false)]
    BodyHurtAnimType                 = 16,
    [Description("攻势暂缓")]
    [MartialMovesProperty(true)]
    MoveSlow                         = 17,

    /// <summary>
    /// Count is 18 because values run without gaps from 0; All is the same number, not a separate
    /// member.
    /// </summary>
    Count,
    All = Count,
}

// 排序属性列表
public enum MartialMovesPropertySort
{
    /// <summary>
    /// Sort positions share names with MartialMovesProperty but not values, e.g. MPCost is 11 there
    /// and 6 here, so casting between the two by number gives the wrong member.
    /// </summary>
    Hit                              = 0,
    PoZhao                           = 1,
    ForcePenetration                 = 2,
    AtkFactor                        = 3,
    ForceFactor                      = 4,
    /// <summary>
    /// HealFactor has no same-named MartialMovesProperty member.
    /// </summary>
    HealFactor                       = 5,
    MPCost                           = 6,
    SPCost                           = 7,
    CDTime                           = 8,
    MoveSlow                         = 9,

    Count,
}

/// <summary>
/// Normal, Active and Passive take implicit values 0, 1 and 2.
/// </summary>
public enum MartialMovesType
{
    Normal,
    Active,
    Passive
}
