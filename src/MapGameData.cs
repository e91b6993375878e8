using System.Collections.Generic;

public class MapGameData
{
    public string StartLocationID;
    public List<string> AllMapFlags;
    /// <summary>
    /// Grid step of each exit direction 0-7, for the small map.
    /// </summary>
    public List<Direction> DirectionArray;
    /// <summary>
    /// KeyCode to exit direction.
    /// </summary>
    public Dictionary<int, int> KeyCodeDirectionMap;
    /// <summary>
    /// Ferries by location, then by region.
    /// </summary>
    public Dictionary<string, Dictionary<string, FerryInfo>> ferryInfoMap;
}
