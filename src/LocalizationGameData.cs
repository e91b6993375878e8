using System.Collections.Generic;

/// <summary>
/// Localizations/LocalizationConfig: the languages, where each text kind keeps its files, the
/// placeholder tokens and the classes (ID ranges) of the main language file.
/// </summary>
public class LocalizationGameData
{
    public List<LocalizationConfig> ConfigList = new List<LocalizationConfig>();
    /// <summary>
    /// Indexed by LocalizationType; each entry's Path is the folder format of that kind's files.
    /// </summary>
    public List<LocalizationConfig> TypeFileConfigList = new List<LocalizationConfig>();
    public Dictionary<string, string> PlaceholderMap = new Dictionary<string, string>();
    public List<LocalizationClassConfig> ClassConfigList = new List<LocalizationClassConfig>();
    /// <summary>
    /// The highest class ID given so far.
    /// </summary>
    public int MaxID;
}

