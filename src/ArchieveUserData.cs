using System.Collections.Generic;

/// <summary>
/// The save slots, by index.
/// </summary>
public class ArchieveUserData
{
    public List<ArchieveData> SaveDataList;
}
