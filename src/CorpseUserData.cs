/*
 * Saved corpse state: the corpses by ID and the next ID to assign.
 */
using System.Collections.Generic;

public class CorpseUserData
{
    public Dictionary<int, CorpseData> CorpseDataMap = new Dictionary<int, CorpseData>();
    public int NextID;
}
