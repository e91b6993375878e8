using System.Collections.Generic;

/// <summary>
/// Localizations/NameData: surnames, personal names by gender number ("0", "1") and the monks'
/// generation names by generation.
/// </summary>
public class NameData
{
    public List<string> SurNameList;
    public Dictionary<string, List<string>> NameMap;
    public Dictionary<int, string> MonkGenerationNameMap;
    public List<string> MonkNameList;
}
