/// <summary>
/// A value or flag that research can raise; the editor lists them by ID.
/// </summary>
public class TechItem
{
    public string ID;
}
