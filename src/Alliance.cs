/*
 * Plain data holders for alliances with no behaviour except name lookup. AllianceGameData holds
 * the fixed definitions, with AllianceInfo entries keyed by int in AllianceInfoMap.
 * AllianceUserData holds per-save AllianceData in its own int-keyed map. Relation levels appear in
 * both AllianceData and AllianceInfo as maps from int to AllianceRelationLevel, and
 * AllianceRelationInfo gives per-level settings.
 */
using System.Collections.Generic;

/// <summary>
/// Mutable state for one alliance, as opposed to the fixed AllianceInfo.
/// </summary>
public class AllianceData
{
	public int ID;
	public int NextDemandRefreshTime;
	public Dictionary<int, AllianceRelationLevel> RelationMap;
	public string DemandItemInfoID;
	public List<string> RandomEntityIDList;
}

public class AllianceEntityPreset
{
	public int Generation;
	public int DescID;
	public int TitleID;
	public float GenerateChance;
	public CharacterEntityPreset EntityPreset;
	public List<RandomItem> RandomItemList;
	public string MaleClothID;
	public string FemaleClothID;
}

public class AllianceInfo
{
	public int ID;
	public int NameID;
	public int DescID;
	public bool IsFamily;
	public int Prestige;
	public int GenerationCount;
	public int Moral;
	public int GainCriminalValue;
	public int ChangeMoral;
	public List<int> AssistAllianceIDList;
	public string LeaderID;
	public Dictionary<int, AllianceRelationLevel> RelationMap;
	public List<IntruderInfo> IntruderList;
	public List<AllianceEntityPreset> MemberPrestList;
	public int MaxRandomEntityCount;
	public List<WritableKeyValuePair<float, string>> SpawnMapIDList;
	public string EntityTemplateID;

	/// <summary>
	/// Resolves NameID through LocalizationManager on every call, so the result follows the current
	/// text tables and nothing is cached here.
	/// </summary>
	public string GetName()
	{
		return Singleton<LocalizationManager>.Instance.GetText(NameID);
	}
}

public class AllianceRelationInfo
{
	public AllianceRelationLevel Level;
	public int NameID;
	public int MaxValue;
	public float InvadeProbability;
	public int IntruderCount;
}

public class AllianceUserData
{
	public Dictionary<int, AllianceData> AllianceDataMap;
}

public class AllianceGameData
{
	public AllianceRelationInfo[] RelationInfos;
	public PrestigeInfo[] PrestigeInfoArray;
	public Dictionary<int, AllianceInfo> AllianceInfoMap;
	public int[] PrestigeInterval;
	public int[] FriendinessInterval;
	public int KillConstant;
	public int HitConstant;
	public int DemandUpdateInterval;
	public int[] DemandItemTypes;
	public int GiftConstantOfDemandItem;
	public int GovernmentID;
	public int CivilianID;
	public List<RandomItem> RandomItemList;
}
