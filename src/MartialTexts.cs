/*
 * Text slots of a martial skill: name 0, description 1.
 */
using System.ComponentModel;

public enum MartialTexts
{
    [Description("武功名称")]
    Name                 = 0,
    [Description("武功描述")]
    Desc                 = 1,

    Count,
    Max = Count,
}
