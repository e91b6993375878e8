using System.Collections.Generic;

/// <summary>
/// One research of the tree: where it sits, what it needs and costs, and what it gives.
/// </summary>
public class TechResearchInfo
{
    public string ID;
    public int X;
    public int Y;
    public ResearchStatus InitStatus;
    public int TotalProgress;
    public int Cost;
    public int RequiredPrestige;
    public int RequireSchoolLevel;
    public Dictionary<string, int> CostMap;
    public List<string> PreconditionList;
    public List<TechGameValueEffect> ValueList;
    public List<TechGameFlagEffect> FlagList;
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
