/// <summary>
/// A class of texts: the IDs from StartIndex to StartIndex + Capacity - 1; Count is how many of
/// them hold a text.
/// </summary>
public class LocalizationClassConfig
{
    public int ID;
    public string Name;
    public int StartIndex;
    public int Capacity;
    public int Count;
}
