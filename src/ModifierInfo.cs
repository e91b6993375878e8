using System.Collections.Generic;

/// <summary>
/// A status effect definition, stored at ModifierInfo/&lt;ID&gt;/&lt;ID&gt;; its name and
/// descriptions are its language data.
/// </summary>
public class ModifierInfo
{
    public string ID;
    public int Group;
    public int Flags;
    public ModifierState AdditionalState;
    /// <summary>
    /// The property changes the modifier makes while it lasts.
    /// </summary>
    public List<AdditionalProperty> Properties;

    private LanguageData mLanguageData;

    public bool HasFlag(ModifierFlags flag)
    {
        return (Flags & (int)flag) != 0;
    }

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
        return mLanguageData != null ? mLanguageData.GetText("Name") : ID;
    }

    public string GetEffectDesc()
    {
        return mLanguageData != null ? mLanguageData.GetText("EffectDesc") : string.Empty;
    }
}
