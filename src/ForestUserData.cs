using System.Collections.Generic;

/// <summary>
/// Saved forest state, including auto-schedule settings.
/// </summary>
public class ForestUserData
{
    /// <summary>
    /// 森林區域資料，以區域代號為鍵
    /// </summary>
    public Dictionary<string, ForestAreaData> AreaDataMap;

    /// <summary>
    /// 分配的工人
    /// </summary>
    public Dictionary<int, ForestWorkData> WorkDataMap;

    /// <summary>
    /// 預備的食物
    /// </summary>
    public List<int> mPrepareFoodList;

    /// <summary>
    /// 記錄森林小屋的ID
    /// </summary>
    public int BuildingID;

    /// <summary>
    /// 自動安排工作
    /// </summary>
    public bool AutoSchedule;
    /// <summary>
    /// 自動安排工作儲存食物量
    /// </summary>
    public int AutoFoodAmount;
    /// <summary>
    /// 自動安排工作區域
    /// </summary>
    public string AutoAreaID;

    
}
