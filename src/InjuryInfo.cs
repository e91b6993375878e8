/// <summary>
/// 伤势信息: a kind of injury; its name comes with its language data.
/// </summary>
public class InjuryInfo
{
    public string ID;
    public InjuryType Type;
    public int MaxValue;

    private LanguageData mLanguageData;
    public void SetLanguageData(LanguageData languageData)
    {
        mLanguageData = languageData;
    }
    public LanguageData GetLanguageData()
    {
        return mLanguageData;
    }

    public string GetName()
    {
        return mLanguageData.GetText("Name");
    }
}
