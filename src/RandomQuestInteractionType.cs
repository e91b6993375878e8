/*
 * Kinds of quest interaction, each with a display Description; explicit values 0 to 5 make Count
 * 6.
 */
using System.ComponentModel;

/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum RandomQuestInteractionType
{
    [Description("交谈")] Talk = 0,
    [Description("给予")] Give = 1,
    [Description("击败")] Beat = 2,
    [Description("相遇")] Meat = 3,
    [Description("杀死")] Kill = 4,
    [Description("无")] Other = 5,
    Count,
}
