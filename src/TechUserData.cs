using System.Collections.Generic;

/// <summary>
/// A save's research: every research's state, the current one and its staff.
/// </summary>
public class TechUserData
{
    public Dictionary<string, TechResearchData> ResearchDataMap;
    public List<int> ResearchChrList;
    public string CurResearchID;
    public int MainHallID;
}
