using System.Collections.Generic;

/// <summary>
/// One map (location): its regions by ID, the start region, the centre of the small map and its
/// size. Texts: "Name" and one child per region in the map's language data.
/// </summary>
public class MapInfo
{
    public string ID;
    public string StartRegionID;
    public string MapCenterID;
    public int MapWidth;
    public int MapHeight;
    public Dictionary<string, RegionInfo> RegionDataDict = new Dictionary<string, RegionInfo>();
    private LanguageData mLanguageData;

    public LanguageData GetLanguageData()
    {
        return mLanguageData;
    }

    /// <summary>
    /// Hands each region its child text data, creating the missing ones.
    /// </summary>
    public void SetLanguageData(LanguageData languageData)
    {
        mLanguageData = languageData;
        foreach (var kv in RegionDataDict)
        {
            if (!languageData.ChildMap.TryGetValue(kv.Key, out var child))
            {
                child = new LanguageData { ID = kv.Key, Type = languageData.Type, Map = new Dictionary<string, string>(), ChildMap = new Dictionary<string, LanguageData>() };
                languageData.ChildMap[kv.Key] = child;
            }
            kv.Value.SetLanguageData(child);
        }
    }

    public string GetName()
    {
        return mLanguageData.GetText("Name");
    }
}
