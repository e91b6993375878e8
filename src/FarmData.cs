/*
 * Holds saved farm state: each farm maps a dispatched character ID to the index of the field that
 * character works on, or -1 while idle, and keeps a list of fields whose Crop is null when nothing
 * is planted. StopWork unschedules every dispatched character, empties the map and clears every
 * field's crop.
 */
using System.Collections.Generic;

public class FieldData
{
	public int ID;
	public CropData Crop;
}

public class FarmData
{
	public int ID;
	public Dictionary<int, int> DispatchedChrMap;
	public List<FieldData> FieldDataList;

	public void StopWork()
	{
		foreach (int chrID in DispatchedChrMap.Keys)
		{
			SingletonMonoBehaviour<CharacterModel>.Instance.UnScheduleChr(chrID);
		}

		DispatchedChrMap.Clear();
		foreach (FieldData fieldData in FieldDataList)
		{
			fieldData.Crop = null;
		}
	}
}

public class FarmUserData
{
	public Dictionary<int, FarmData> FarmDataMap;
	public int NextLocustPlagueTime;
}

public class FarmGameData
{
	public int ID;
	public int ProductType;
	public int RandomEventInterval;
	public CropInfo[] ProductTable;
	public CropRandomEventInfo[] RandomEventTable;
	public int[] CropStatusNameTable;
	public int[] WorkThreshold;
	public List<string> FieldCountResearchIDList;
	public int LocustPlagueInterval;
	public float LocustPlagueChance;
	public float RainyGrowFactor;
	public float[] HarvestRatio;
}
