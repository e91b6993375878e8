using System.Collections.Generic;

/// <summary>
/// One region of a map: its exits, the entities standing in it (filled at run time, emptied on load) and its place
/// on the small map. Name and description are the region's child in the map's language data.
/// </summary>
public class RegionInfo
{
    public string ID;
    public List<ExitInfo> ExitInfoList = new List<ExitInfo>();
    public bool IsShownOnMap = true;
    public string BattleBG;
    public float PosX;
    public float PosY;
    public List<string> EntityIDList = new List<string>();
    private LanguageData mLanguageData;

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

    /// <summary>
    /// The active exit in the direction, or null.
    /// </summary>
    public ExitInfo GetExitInfo(int direction, Dictionary<string, bool> flags)
    {
        foreach (var exitInfo in ExitInfoList)
        {
            if (exitInfo.Direction == direction && exitInfo.IsAcitve(flags))
                return exitInfo;
        }
        return null;
    }
}
