/*
 * Craft and life skills with a display Description, numbered 0 to 7 implicitly; Count is 8.
 */
using System.ComponentModel;

/// <summary>
/// 技艺类型
/// </summary>
public enum SkillType
{
    [Description("采矿")]
    Mining,
    [Description("种植")]
    Farming,
    [Description("医术")]
    Medicine,
    [Description("锻造")]
    Smithing,
    [Description("厨艺")]
    Cooking,
    [Description("探索")]
    Explore,
    [Description("巧匠")]
    Handwork,
    [Description("学识")]
    Knowledge,
    
    Count,
}
