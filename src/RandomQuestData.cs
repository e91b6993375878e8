using System.Collections.Generic;

/// <summary>
/// A generated random quest: its template, current stage, days left, and the entities, items and
/// regions it was made with.
/// </summary>
public class RandomQuestData
{
    public int ID;
    public string InfoID;
    public int Stage;
    public int LifeTime;
    public List<string> EntityIDList = new List<string>();
    public List<RandomQuestItemData> ItemList = new List<RandomQuestItemData>();
    public List<MapRegion> MapRegionList = new List<MapRegion>();
}
