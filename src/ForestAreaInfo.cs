/*
 * Describes one forest area with a weight table and total weight for each level, a prerequisite
 * area and exploration progress, plus attached language data. GetName and GetDesc look up the
 * "Name" and "Desc" entries, so SetLanguageData must run before either is called.
 */
using System.Collections.Generic;

public class ForestAreaInfo
{
    /// <summary>
    /// 區域ID
    /// </summary>
    public string ID;
    /// <summary>
    /// 各等級的子物件權重表
    /// </summary>
    public List<Dictionary<string, int>> ObjectMap;
    /// <summary>
    /// 各等級子物件總權重
    /// </summary>
    public int[] TotalWeight;
    /// <summary>
    /// 尋找此區域需探索完全的區域代號
    /// </summary>
    public string DependencyArea;
    /// <summary>
    /// 探索進度
    /// </summary>
    public int ExploreProgress;

    /// <summary>
    /// Stays null until SetLanguageData assigns it, and the getters below use it without a null
    /// check.
    /// </summary>
    private LanguageData mLanguageData;
    public LanguageData GetLanguageData()
    {
        return mLanguageData;
    }
    public void SetLanguageData(LanguageData languageData)
    {
        mLanguageData = languageData;
    }
    public string GetName()
    {
        return mLanguageData.GetText("Name");
    }
    public string GetDesc()
    {
        return mLanguageData.GetText("Desc");
    }
}
