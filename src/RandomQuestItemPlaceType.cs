/*
 * Where a quest item is placed, if at all; Count is 3.
 */
using System.ComponentModel;

/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum RandomQuestItemPlaceType
{
    [Description("不实例化")] None = 0,
    [Description("实体背包")] EntityBackpack = 1,
    [Description("地图位置")] MapRegion = 2,
    Count
}
