using System.Collections.Generic;

/// <summary>
/// Static forest settings loaded from game data.
/// </summary>
public class ForestGameData
{
    /// <summary>
    /// 初始解鎖的森林地區
    /// </summary>
    public List<string> InitUnlockAreaList;
    /// <summary>
    /// 顯示工作狀態類型
    /// </summary>
    public Dictionary<int, int> WorkTypeNameMap;
    /// <summary>
    /// 顯示工作進度類型
    /// </summary>
    public Dictionary<int, int> WorkStatusNameMap;
    /// <summary>
    /// 尋找資源時工作進度
    /// </summary>
    public int SearchProgress;
    /// <summary>
    /// 摘採營養頭時工作進度
    /// </summary>
    public int HeadProgress;
    /// <summary>
    /// 工作名稱列
    /// </summary>
    public List<int> WorkNameIDs;
}
