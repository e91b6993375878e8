/*
 * Owns the battle configuration and the per-save battle data, and answers lookups against them.
 * Init registers listeners, so the SaveGame, LoadGameData and LoadUserData events drive saving and
 * loading. Most getters dereference mGameData, so LoadGameData must have succeeded before they
 * run. Battle definitions come from mBattleInfoMap or from a data file for each ID, and helpers
 * map ratios to description IDs or pick random localized parry text.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleModel : ModelBase<BattleModel>
{
	public  Dictionary<int, BattleInfo> mBattleInfoMap = new Dictionary<int, BattleInfo>();
	private int                         mArchieveIndex = -1;
	private ILogService                 mLogService;
	public  BattleUserData              mUserData;
	public  BattleGameData              mGameData;
	private const string                BattleFilePath = "Battle/Battle";

	public void Init(ILogService logService)
	{
		base.Init();
		this.mLogService = logService;
		this.mName       = "Battle";
		EventDispatcher.AddListener<int>("SaveGame", Save);
		EventDispatcher.AddListener("LoadGameData", LoadGameData);
		EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
	}

	public void LoadGameData()
	{
		this.mGameData = DataManager.Instance.Load<BattleGameData>(mName, DataType.Game);
		// On failure an error is logged and mGameData stays null.
		if (this.mGameData == null)
		{
			this.mLogService.LogError(mName + "Model 游戏数据加载失败");
		}
	}

	public void LoadUserData(int index)
	{
		this.mArchieveIndex = index;
		this.mUserData      = DataManager.Instance.Load<BattleUserData>(mName, DataType.User, index);
		// A missing save gives an empty BattleUserData rather than null.
		if (this.mUserData == null)
		{
			this.mUserData = new BattleUserData();
		}
	}

	public void Save(int index)
	{
		DataManager.Instance.Save<BattleUserData>(mName, mUserData, DataType.User, index);
	}
	
	private int GetTargetTeam(int srcTeam)
	{
		// Teams are 0 and 1, so 0 maps to 1 and 1 maps to 0.
		return 1-srcTeam;
	}


	public BattleInfo GetBattleInfoByID(int battleID)
	{
		BattleInfo info = null;
		if (!mBattleInfoMap.TryGetValue(battleID, out info))
		{
			// The file name is built from the ID, so 12 gives Battle/Battle12. The loaded info is
			// returned without being added to mBattleInfoMap.
			string filePath = string.Concat(BattleFilePath, battleID);
			info = DataManager.Instance.Load<BattleInfo>(filePath, DataType.Game);
		}

		return info;
	}

	public int GetTeamMemberMaxCount()
	{
		return mGameData.TeamMemberMaxCount;
	}
	

	public int GetOppositeTeam(int team)
	{
		// Gives the same result as GetTargetTeam, because 2 - team - 1 equals 1 - team.
		return 2-team-1;
	}
	
	/// <summary>
	/// Entries are scanned in order, and the first one whose Value is above hurtRatio wins. A ratio
	/// at or above every Value falls back to the last entry. Example: with Values 0.1, 0.3 and 0.6,
	/// a ratio of 0.2 gives the second DescID and 0.7 gives the third. An unknown type returns 0,
	/// and a listed type needs at least one entry.
	/// </summary>
	public int GetDamageTypeDesc(int type, double hurtRatio)
	{
		int descID = 0;
		if (mGameData.DamageInfoListMap.TryGetValue(type.ToString(), out var dameInfoList))
		{
			descID = dameInfoList[dameInfoList.Count - 1].DescID;
			for (int i = 0; i < dameInfoList.Count; i++)
			{
				DamageInfo info = dameInfoList[i];
				if (hurtRatio < info.Value)
				{
					descID = info.DescID;
					break;
				}
			}

		}

		return descID;
	}

	/// <summary>
	/// Returns the DescID of the first entry whose Value is at most ratio, or -1 if there is none.
	/// Example: with Values 80, 50 and 20, a ratio of 60 gives the second entry.
	/// </summary>
	public int GetDamageStatusDesc(int ratio)
	{
		for (int i = 0; i < mGameData.DamageStatusInfoList.Count; i++)
		{
			var info = mGameData.DamageStatusInfoList[i];
			if (ratio >= info.Value)
			{
				return info.DescID;
			}
		}

		return -1;
	}
	

	public CommonBattleAction GetCommonAction(CommonBattleActionType type)
	{
		// The list is indexed by the enum's int value, so its order must match
		// CommonBattleActionType.
		return mGameData.CommonBattleActions[(int) type];
	}
	
	public List<CommonBattleAction> GetCommonActions()
	{
		return mGameData.CommonBattleActions;
	}

	public string GetWeaponParryMsg()
	{
		// Unity's int Random.Range leaves out the maximum, so any index of the array can come up;
		// the array must not be empty.
		int textID = Random.Range(0, mGameData.WeaponParryMsg.Length);
		return Singleton<LocalizationManager>.Instance.GetText(mGameData.WeaponParryMsg[textID]);
	}

	public string GetUnarmedParryMsg()
	{
		int textID = Random.Range(0, mGameData.UnarmedParryMsg.Length);
		return Singleton<LocalizationManager>.Instance.GetText(mGameData.UnarmedParryMsg[textID]);
	}

	public string GetWeaponParryHiddenMsg()
	{
		int textID = Random.Range(0, mGameData.WeaponParryHiddenMsg.Length);
		return Singleton<LocalizationManager>.Instance.GetText(mGameData.WeaponParryHiddenMsg[textID]);
	}

	public string GetUnarmedParryHiddenMsg()
	{
		int textID = Random.Range(0, mGameData.UnarmedParryHiddenMsg.Length);
		return Singleton<LocalizationManager>.Instance.GetText(mGameData.UnarmedParryHiddenMsg[textID]);
	}
	

	public List<string> GetBattleBGList()
	{
		return mGameData.BattleBGList;
	}
	
	public void SaveInfo()
	{
		// Writes mGameData back as game data, using -1 as the index.
		DataManager.Instance.Save(mName, mGameData, DataType.Game, -1);
	}
}
