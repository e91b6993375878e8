/*
 * Saved scheduling state: one ScheduleData entry per integer key.
 */
using System.Collections.Generic;

/// <summary>
/// 排班用户数据
/// </summary>
public class ScheduleUserData
{
    public Dictionary<int, ScheduleData> ScheduleDataMap;
}
