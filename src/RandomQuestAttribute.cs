/*
 * Bit flags for random quest options, values 1, 2, 4 and 8, combinable.
 */
using System.ComponentModel;

public enum RandomQuestAttribute
{
    [Description("能否打听")]
    Ask = 1 << 0,
    [Description("接取时显示弹窗")]
    MsgBox = 1 << 1,
    [Description("接取时显示消息")]
    Message = 1 << 2,
    [Description("禁止移动")]
    ForbidMove = 1 << 3
}
