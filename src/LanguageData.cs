using System.Collections.Generic;

/// <summary>
/// One block of texts: Map holds the texts by key, ChildMap the nested blocks (moves, effects,
/// chat lines ...). Type and ID say where it sits in LocalizationManager.mTextMap.
/// </summary>
public class LanguageData
{
    public string ID;
    public int Type;
    public Dictionary<string, string> Map;
    public Dictionary<string, LanguageData> ChildMap;

    /// <summary>
    /// The child block with this key, or null.
    /// </summary>
    public LanguageData this[string key]
    {
        get
        {
            LanguageData child = null;
            ChildMap?.TryGetValue(key, out child);
            return child;
        }
        set
        {
            ChildMap[key] = value;
        }
    }

    /// <summary>
    /// A missing key gives an empty text.
    /// </summary>
    public string GetText(string key)
    {
        string text;
        return Map.TryGetValue(key, out text) ? text : string.Empty;
    }

    public void SetText(string key, string text)
    {
        Map[key] = text;
    }

    public void RemoveChild(string key)
    {
        ChildMap?.Remove(key);
    }
}
