/*
 * Board configuration: a maximum amount, a map of string keys to int weights, a map ID and a map
 * filter list.
 */
using System.Collections.Generic;

public class BountyBoardInfo
{
	public string                          ID;
	public int                             MaxAmount;
	public Dictionary<string, int>         BountyWeightMap;
	public string                          MapID;
	public List<string> MapFilter;
}
