/*
 * Categories of martial skill, numbered 0 to 7 implicitly; Count and All both equal 8.
 */
using System.ComponentModel;

/// <summary>
/// 武功的分类
/// </summary>
public enum MartialSkillType
{
    [Description("内功")]
    Force,
    [Description("轻功")]
    Dodge,
    [Description("招架")]
    Parry,
    [Description("拳脚")]
    Fist,
    [Description("剑法")]
    Sword,
    [Description("刀法")]
    Blade,
    [Description("棍法")]
    Staff,
    [Description("暗器")]
    Hidden,

    Count,
    All = Count,
}
