using System.Collections.Generic;
using UnityEngine;

public class MapEntityGameData
{
	public string corpseInfoID;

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
