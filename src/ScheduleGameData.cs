using System.Collections.Generic;

/// <summary>
/// 排班游戏数据
/// </summary>
public class ScheduleGameData
{
    /// <summary>
    /// 计划类型列表
    /// </summary>
    public List<int> ScheduleTypeList;

    /// <summary>
    /// 计划类型信息字典
    /// </summary>
    public Dictionary<int, ScheduleInfo> ScheduleInfoMap;
}
