/*
 * Entity position is 0 and random position 1; Count is 2.
 */
using System.ComponentModel;

/// <summary>
/// 任务物品在地图上的种类（随机或者具体信息）
/// </summary>
public enum RandomQuestMapRegionType
{
    [Description("实体所在位置")] Entity = 0,
    [Description("随机位置")] Random = 1,
    Count
}
