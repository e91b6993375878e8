using System.Collections.Generic;

/// <summary>
/// 某造员的工作计划数据
/// </summary>
public class ScheduleData
{
    /// <summary>
    /// 造员实例ID
    /// </summary>
    public int ChrID;

    /// <summary>
    /// 自主排班设置
    /// </summary>
    public bool Auto;

    /// <summary>
    /// 各占用时间块开关，用红绿看板表示占用时间
    /// </summary>
    public Dictionary<int, bool> SwitchMap;

    /// <summary>
    /// 工作分配优先级
    /// </summary>
    public int Priority;

    /// <summary>
    /// 当前某工作计划是否开启
    /// </summary>
    /// <param name="scheduleType"></param>
    /// <returns></returns>
    public bool IsOn(int scheduleType)
    {
        // A missing schedule type leaves isOn at its default false, so unknown types read as off.
        bool isOn;
        SwitchMap.TryGetValue(scheduleType, out isOn);
        return isOn;
    }
}

/// <summary>
/// 计划任务框数据
/// </summary>
public class ScheduleInfo
{
    /// <summary>
    /// 命名文本ID
    /// </summary>
    public int NameText;

    /// <summary>
    /// 是否默认开启
    /// </summary>
    public bool DefaultSwitchValue;
}
