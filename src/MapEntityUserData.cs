using System.Collections.Generic;
using UnityEngine;

public class MapEntityGameData
{
	public string corpseInfoID;
	/// <summary>
	/// The item (and its map entity info) that decapitating a corpse leaves.
	/// </summary>
	public string headInfoID;

	public MapEntityGameData()
	{
	}
}

public class MapEntityUserData
{
	public List<string> FollowerList;
	public Dictionary<string, MapEntityData> mEntityDataDict;
	public Dictionary<string, bool> UsedEntityIDMap;
	public Dictionary<string, string> mEntityNameMap;
	/// <summary>
	/// Counter kept with the save for the next entity ID.
	/// </summary>
	public int NextID;

	public MapEntityUserData()
	{
	}
}
