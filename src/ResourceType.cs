/*
 * Resource kinds with fixed explicit values; None is 0, so Count 6 includes the non-resource
 * entry.
 */
using System.ComponentModel;
/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum ResourceType
{
    [Description("非资源")]
    None = 0,
    [Description("金钱")]
    Money = 1,
    [Description("木头")]
    Wood = 2,
    [Description("食物")]
    Food = 3,
    [Description("石头")]
    Stone = 4,
    [Description("药物")]
    Herb = 5,

    Count
}
