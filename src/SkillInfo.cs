/// <summary>
/// 技艺信息: a craft's name and the experience that each level needs.
/// </summary>
public class SkillInfo
{
    public int Type;
    public int NameID;
    public int DescID;
    public int[] LevelExp;
    /// <summary>
    /// The interest (a CharacterPropertyType) that this craft pleases.
    /// </summary>
    public int RelateInrest;

    public string GetName()
    {
        return Singleton<LocalizationManager>.Instance.GetText(NameID);
    }
}
