/// <summary>
/// 角色特性: a trait a character may have, with the craft it hates and the item types it likes
/// and dislikes.
/// </summary>
public class Characteristic
{
    public int ID;
    public int NameID;
    public int DescID;
    public int HateSkill;
    public int FavorItemType;
    public int HateItemType;

    public string GetDesc()
    {
        return Singleton<LocalizationManager>.Instance.GetText(DescID);
    }
}
