/// <summary>
/// Data record tying name and description IDs to a modifier ID; ModifierModel updates
/// RelateModifierID when a modifier is renamed.
/// </summary>
public class ModifierStateInfo
{
    public int NameID;
    public int DescID;
    public string RelateModifierID;
}
