using System.Collections.Generic;

/// <summary>
/// One entity a random quest needs: a random idle man, a new entity of a weighted info or a
/// weighted existing entity, placed at one of the quest's map regions.
/// </summary>
public class RandomQuestEntityInfo
{
    public RandomQuestEntityType Type;
    public int GenderFlag;
    public Dictionary<string, int> mEntityInfoWeightMap;
    public Dictionary<string, int> mEntityDataWeightMap;
    /// <summary>
    /// Whether asking about the quest tells where the entity is.
    /// </summary>
    public bool AskPos;
    /// <summary>
    /// Index into the quest's MapRegionList where a new entity is placed.
    /// </summary>
    public int MapRegionIdx;
}
