/*
 * Bounty configuration: a minimum and maximum update interval, level text IDs, entity and coagent
 * presets with their template IDs, spawn maps, a count cap, a nested flag map and a submit entity
 * ID.
 */
using System.Collections.Generic;

public class BountyGameData
{
	public int BountyUpdateIntervalMin;
	public int BountyUpdateIntervalMax;
	public List<int>                              LevelTextID;
	public List<CharacterEntityPreset>            BountyEntityPresets;
	public List<CharacterEntityPreset>            BountyCoagentPresets;
	public List<string>                           SpawnMapIDList;
	public string BountyEntityTemplateID;
	public string BountyCoagentTemplateID;
	public int MaxBountyCount;
	public Dictionary<string, Dictionary<string, bool>>   ExclusiveRegionMap;
	public string SubmitEntityInfoID;
}
