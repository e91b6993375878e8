using System.Collections.Generic;

/// <summary>
/// One building of the school: its info, construction, builders, durability and decorations.
/// </summary>
public class BuildingData
{
    public int ID;
    public int InfoID;
    public int BuildStatus;
    public float BuildProgress;
    public int Durability;
    /// <summary>
    /// The builders while the building is under construction.
    /// </summary>
    public List<int> ChrList;
    /// <summary>
    /// Item info IDs of the decorations placed in the building.
    /// </summary>
    public List<string> DecorationList;
    public int SelectedToggleIdx;
}

public class BuildingUserData
{
    public int NextID;
    public Dictionary<int, BuildingData> BuildingDataMap;
}

public class BuildingGameData
{
    public Dictionary<int, BuildingInfo> BuildingInfoMap;
    /// <summary>
    /// Text IDs of the building property names.
    /// </summary>
    public Dictionary<string, int> PropertyNameMap;
}
