using System.Collections.Generic;

/// <summary>
/// The alliances (families, sects, the government): their infos, each save's demand and gifts,
/// and invasions of the school.
/// </summary>
public class AllianceModel : ModelBase<AllianceModel>
{
	private ILogService mLogService;
	public AllianceGameData mGameData;
	public AllianceUserData mUserData;

	public void Init(ILogService logService)
	{
		base.Init();
		mLogService = logService;
		mName = "Alliance";
		EventDispatcher.AddListener("LoadGameData", LoadGameData);
		EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
		EventDispatcher.AddListener<int>("SaveGame", Save);
		EventDispatcher.AddListener("Time.OnQuarterChanged", OnQuarterChanged);
	}

	public void LoadGameData()
	{
		mGameData = Singleton<DataManager>.Instance.Load<AllianceGameData>(mName, DataType.Game);
		if (mGameData == null)
		{
			mLogService.LogError(mName + "Model 游戏数据加载失败");
		}
	}

	/// <summary>
	/// A new save starts every alliance with its own relations and its first demand item.
	/// </summary>
	public void LoadUserData(int index)
	{
		mUserData = Singleton<DataManager>.Instance.Load<AllianceUserData>(mName, DataType.User, index);
		if (mUserData == null)
		{
			mUserData = new AllianceUserData { AllianceDataMap = new Dictionary<int, AllianceData>() };
			foreach (var info in mGameData.AllianceInfoMap.Values)
			{
				mUserData.AllianceDataMap[info.ID] = new AllianceData
				{
					ID = info.ID,
					RelationMap = new Dictionary<int, AllianceRelationLevel>(info.RelationMap),
					DemandItemInfoID = mGameData.RandomItemList.Count > 0 ? mGameData.RandomItemList[0].InfoID : null,
					NextDemandRefreshTime = SingletonMonoBehaviour<TimeModel>.Instance.TotalQuarters + mGameData.DemandUpdateInterval,
					RandomEntityIDList = new List<string>()
				};
			}
		}
	}

	public void Save(int index)
	{
		Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
	}

	/// <summary>
	/// Each alliance's demand turns to another item of the list every DemandUpdateInterval quarters.
	/// </summary>
	private void OnQuarterChanged()
	{
		int now = SingletonMonoBehaviour<TimeModel>.Instance.TotalQuarters;
		foreach (var data in mUserData.AllianceDataMap.Values)
		{
			if (now >= data.NextDemandRefreshTime && mGameData.RandomItemList.Count > 0)
			{
				data.NextDemandRefreshTime = now + mGameData.DemandUpdateInterval;
				data.DemandItemInfoID = mGameData.RandomItemList.GetRandomValue().InfoID;
				EventDispatcher.Broadcast("Alliance.UpdateDemand", data.ID);
			}
		}
	}

	public AllianceInfo GetAllianceInfo(int allianceID)
	{
		mGameData.AllianceInfoMap.TryGetValue(allianceID, out var info);
		return info;
	}

	public AllianceData GetAllianceData(int allianceID)
	{
		mUserData.AllianceDataMap.TryGetValue(allianceID, out var data);
		return data;
	}

	public AllianceRelationInfo GetRelationInfo(AllianceRelationLevel level)
	{
		foreach (var info in mGameData.RelationInfos)
		{
			if (info.Level == level)
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// The relation a gift is worth: each item of the alliance's demand counts the demand constant.
	/// </summary>
	public int GetPresentBonus(Dictionary<string, int> itemMap)
	{
		int bonus = 0;
		foreach (var kv in itemMap)
		{
			bonus += kv.Value * mGameData.GiftConstantOfDemandItem;
		}
		return bonus;
	}

	/// <summary>
	/// The alliance's intruders of that rank are set to come to the school: the school's invasion
	/// time runs from now on.
	/// </summary>
	public void Invade(int allianceID, int rank)
	{
		var info = GetAllianceInfo(allianceID);
		var school = SingletonMonoBehaviour<SchoolModel>.Instance;
		school.mUserData.InvadeAllianceID = allianceID;
		school.mUserData.InvadeIntruderIdx = info.IntruderList.FindIndex(intruder => intruder.Level == rank);
		school.mUserData.InvadeTime = SingletonMonoBehaviour<TimeModel>.Instance.TotalQuarters + school.mGameData.InvadeTipTime;
	}
}
