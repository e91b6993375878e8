using System.Collections.Generic;

/// <summary>
/// 角色信息: the template of a named character (game data, one folder per character), from which
/// characters are created; its texts (Name) come with its language data.
/// </summary>
public class CharacterInfo
{
    public string ID;
    public string Comment;
    public string Catalog;
    public int gender;
    public int age;
    public int Nature;
    public CharacterClass Class;
    public int AllianceID;
    public Dictionary<CharacterPropertyType, int> Properties;
    public Dictionary<int, int> SkillMap;
    public List<string> EquipList;
    public Dictionary<string, MartialSkillData> MartialSkillMap;
    /// <summary>
    /// The martial skill worn in each martial type (MartialSkillType).
    /// </summary>
    public Dictionary<int, string> EquipMartialSkillMap;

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
    public int GetGender()
    {
        return gender;
    }
    public int GetAge()
    {
        return age;
    }
}
