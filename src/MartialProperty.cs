/*
 * Martial skill coefficients with explicit values that have gaps, followed by a separate enum
 * giving their sort order. The sort list adds ExertAtkFactor and ExertDefFactor, which
 * MartialProperty lacks, and leaves out Level.
 */
using System.ComponentModel;

/// <summary>
/// 武功属性
/// </summary>
public enum MartialProperty
{
    /// <summary>
    /// 内力系数
    /// </summary>
    [Description("内力系数")]
    MPFactor                        = 0,
    /// <summary>
    /// 破招系数
    /// </summary>
    [Description("破招系数")]
    PoZhaoFactor                    = 1,
    /// <summary>
    /// 外功攻击系数
    /// </summary>
    [Description("外功攻击系数")]
    AtkFactor                       = 3,
    /// <summary>
    /// 外功防御系数
    /// </summary>
    [Description("外功防御系数")]
    DefFactor                       = 4,
    /// <summary>
    /// 精准系数
    /// </summary>
    [Description("精准系数")]
    HitChanceFactor                 = 5,
    /// <summary>
    /// 招架系数
    /// </summary>
    [Description("招架系数")]
    ParryFactor                     = 6,
    /// <summary>
    /// 闪避系数
    /// </summary>
    [Description("闪避系数")]
    DodgeFactor                     = 7,
    /// <summary>
    /// Level sits at 9; values 2, 8, 13 and 14 are unused, so a cast from those numbers gives no
    /// named member.
    /// </summary>
    [Description("等级")]
    Level                           = 9,
    /// <summary>
    /// 内功攻击系数
    /// </summary>
    [Description("内功攻击系数")]
    ForceAtkFactor                  = 10,
    /// <summary>
    /// 内功防御系数
    /// </summary>
    [Description("内功防御系数")]
    ForceDefFactor                  = 11,
    [Description("御气系数")]
    ForceResistanceFactor           = 12,
    /// <summary>
    /// ForcePenetrationFactor is 15, the highest value here.
    /// </summary>
    [Description("破气系数")]
    ForcePenetrationFactor          = 15,
    
}

/// <summary>
/// 排序顺序
/// </summary>
public enum MartialPropertySortID
{
    /// <summary>
    /// Sort numbers differ from MartialProperty values, e.g. ForceResistanceFactor is 12 there but
    /// 1 here, so the two do not map to each other by cast.
    /// </summary>
    MPFactor                        = 0,
    ForceResistanceFactor           = 1,
    ForceDefFactor                  = 2,
    ExertAtkFactor                  = 3,
    ExertDefFactor                  = 4,
    AtkFactor                       = 5,
    ForceAtkFactor                  = 6,
    HitChanceFactor                 = 7,
    PoZhaoFactor                    = 8,
    ForcePenetrationFactor          = 9,
    DodgeFactor                     = 10,
    ParryFactor                     = 11,
    DefFactor                       = 12,
    /// <summary>
    /// Count is 13, the number of sort positions.
    /// </summary>
    Count,
}
