/// <summary>
/// Per-type tip definition: description text id, importance and sub-item settings.
/// </summary>
public class TipInfo
{
    public int DescID;
    public int Importance;
    public bool HasSubItem;
    public TipSubItemType SubItemType;
}
