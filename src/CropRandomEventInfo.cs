/// <summary>
/// A random event on a growing crop; its index in the farm's event table is its type.
/// </summary>
public class CropRandomEventInfo
{
    public int NameID;
    public int ProcessNameID;
    /// <summary>
    /// Chance out of 100 of this event at each check.
    /// </summary>
    public int Weight;
    public float RequiredWorkLoad;
}
