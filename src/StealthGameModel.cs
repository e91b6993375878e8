/*
 * Runs a stealth mini-game: it loads static level and reward data and per-save progress through
 * DataManager, opens a game for a character, and refreshes the rewards placed in each target
 * region on every quarter change. Init registers the listeners. LoadGameData must run before
 * LoadUserData, CanSneak and StartGame, because they read mGameData or mKeyMap. StartGame and
 * CanSneak both overwrite the shared mKey field, and Back reads whatever value it holds.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class StealthGameLevelInfo
{
	public int MinEnemyCount;//敌人数量黑区间最小值
	public int MaxEnemyCount;//敌人数量黑区间最大值
	public int EnemyVision;//敌人视野
	public int EnemyActiveTurn;//敌人主动行动间隔
	public int EnemyWarnTurn;//敌人警觉值到达100后，警觉值初始值，如20回合，即20回合后重置
}

public class StealthGameInfo
{
	public string LocationID;//潜入点所在的地点
	public string RegionID;//潜入点所在的区域
	public int Level;//潜入区域等级标，标在地图上
	public int CorrelationFamily;//关联家族地点
	public List<NormalItem> RepeatableRewards;//基础奖励
	public List<RandomItem> NonRepeatableRewards;//特殊奖励
	public string GuarderID;//保卫者
	public int GuarderRank;//保卫者好感度等级，用于好感度计算
	public string TargetLocationID;//内部区域所在的地点
	public string TargetRegionID;//内部区域所在的区域
}
public class RewardData
{
	public bool Repeatable;//是否是可重复领取的
	public string ItemInfoID;//道具ID
	public string EntityID;//实体ID
}
public class StealthGameData
{
	public int RewardLifeTime;//存在的季度
	public List<RewardData> CurrentRewardList;
	public List<RandomItem> NonRepeatableRewards;
}
public class StealthGameUserData
{
	/// <summary>
	/// key为地点ID加区域ID
	/// </summary>
	public Dictionary<string, StealthGameData> StealthGameDataDict;
}
public class StealthGameGameData
{
	public int FamilyRelationDecline;//削弱家族地点关系
	public int ReducePrestige;//削减声望
	public int RewardUpdateInterval;//奖励更新时间
	public List<string> InjuryIDList;//受伤buffID
	public Dictionary<string, StealthGameInfo> StealthGameInfoDict;//key为地点ID加区域ID
	public StealthGameLevelInfo[] StealthGameLevelInfos;
}

public class StealthGameModel : ModelBase<StealthGameModel>
{
	private ILogService mLogService;
	//运行时数据
	public StealthGameUserData mUserData;
	// 游戏数据
	public StealthGameGameData mGameData;
	
	/// <summary>
	/// Maps a "location,region" string to its key in StealthGameInfoDict. It is filled only by
	/// LoadGameData, and a later entry with the same location and region pair overwrites an earlier
	/// one.
	/// </summary>
	private Dictionary<string,string> mKeyMap=new Dictionary<string, string>();
	private const string KeyFormat = "{0},{1}";
	/// <summary>
	/// Scratch key shared by several methods. Back depends on it still holding the key from
	/// StartGame, so a CanSneak call in between changes the region that Back looks up.
	/// </summary>
	private string mKey;

	private StealthGameConfig mCurrentConfig;
	public StealthGameConfig CurrentConfig => mCurrentConfig;

	public void Init(ILogService logService)
	{
		base.Init();
		mLogService = logService;
		mName = "StealthGame";
		EventDispatcher.AddListener("LoadGameData", LoadGameData);
		EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
		EventDispatcher.AddListener<int>("SaveGame", Save);
		EventDispatcher.AddListener("Time.OnQuarterChanged", OnQuarterChanged);
	}

	public void LoadGameData()
	{
		mGameData = Singleton<DataManager>.Instance.Load<StealthGameGameData>(mName, DataType.Game, -1);
		if (mGameData == null)
		{
			mLogService.LogError($"{mName}Model 游戏数据加载失败");
			return;
		}
		// For example, an entry with LocationID "A" and RegionID "B" is stored under the string
		// "A,B".
		foreach (var pair in mGameData.StealthGameInfoDict)
		{
			mKey = string.Format(KeyFormat, pair.Value.LocationID, pair.Value.RegionID);
			mKeyMap[mKey] = pair.Key;
		}
	}
	
	public void LoadUserData(int index)
	{
		mUserData = Singleton<DataManager>.Instance.Load<StealthGameUserData>(mName, DataType.User,index);
		// With no save, each configured entry gets fresh data. The pool is a copied list so
		// removals never touch the game data. Lifetime starts at the interval, so the first
		// quarter change raises it to interval+1 and triggers a refresh.
		if (mUserData == null)
		{
			mUserData=new StealthGameUserData();
			mUserData.StealthGameDataDict = new Dictionary<string, StealthGameData>();
			foreach (var pair in mGameData.StealthGameInfoDict)
			{
				//需要复制
				mUserData.StealthGameDataDict[pair.Key] = new StealthGameData()
				{
					NonRepeatableRewards = new List<RandomItem>(pair.Value.NonRepeatableRewards),
					CurrentRewardList = new List<RewardData>(),
					RewardLifeTime = mGameData.RewardUpdateInterval
				};
			}
		}
	}
	
	public void Save(int index)
	{
		Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User,index);
	}

	/// <summary>
	/// Returns true only for a location and region pair that LoadGameData registered.
	/// </summary>
	public bool CanSneak(string locationID, string regionID)
	{
		mKey = string.Format(KeyFormat, locationID, regionID);
		return mKeyMap.ContainsKey(mKey);
	}

	private int SteakChr;
	
	public void StartGame(string locationID, string regionID,int chrID)
	{
		SteakChr = chrID;
		mKey = string.Format(KeyFormat, locationID, regionID);
		// Throws KeyNotFoundException for an unregistered pair, so CanSneak is the check to run
		// beforehand.
		var info=mGameData.StealthGameInfoDict[mKeyMap[mKey]];
		//隐藏所有界面
		SingletonMonoBehaviour<UIManager>.Instance.HideAll();
		// Level is used directly as an array index, so it must be below the length of
		// StealthGameLevelInfos.
		mCurrentConfig.LevelInfo = mGameData.StealthGameLevelInfos[info.Level];
		var chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID);
		int skillValue = chr.GetMartialSkillEffectiveLevel(1);
		// A skill level of 450 gives cooldown 3 and range 3, while 449 gives cooldown 4 and range
		// 2.
		if (skillValue>=450)
		{
			mCurrentConfig.DashCooldown = 3;
			mCurrentConfig.DashRange = 3;
		}
		else
		{
			mCurrentConfig.DashCooldown = 4;
			mCurrentConfig.DashRange = 2;
		}
		SingletonMonoBehaviour<TimeModel>.Instance.TimeStop++;
		TableGameManager.OpenStealthGame();
		TableGameManager.StartStealthGame(false);
	}

	public void EndGame(int winState)
	{
	}

	public void Back()
	{
		// Uses the mKey left by the last StartGame or CanSneak, and moves the player to the
		// entry's LocationID and RegionID, not to the target region.
		var info=mGameData.StealthGameInfoDict[mKeyMap[mKey]];
		SingletonMonoBehaviour<MapModel>.Instance.MoveTo(info.LocationID, info.RegionID, true);
	}

	private void OnQuarterChanged()
	{
		foreach (var pair in mUserData.StealthGameDataDict)
		{
			// Each saved key must exist in the game data dictionary, or the lookup throws.
			var info = mGameData.StealthGameInfoDict[pair.Key];
			var data = pair.Value;
			data.RewardLifeTime++;
			// While the player stands in the target region, the counter keeps rising and the
			// refresh happens on the first later quarter when the player is elsewhere.
			if (data.RewardLifeTime >= mGameData.RewardUpdateInterval&&!SingletonMonoBehaviour<MapModel>.Instance.IsPlayerPosition(info.TargetLocationID, info.TargetRegionID))
			{
				//可以更新奖励了
				data.RewardLifeTime = 0;
				//这里要先清理上一批的奖励
				foreach (var rewardData in data.CurrentRewardList)
				{
					// An entity that still exists was not collected, so it is destroyed and its
					// item stays in the pool. A missing non-repeatable entity counts as collected,
					// and only the first pool entry with a matching InfoID is removed.
					var entityData = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEntityData(rewardData.EntityID);
					if (entityData != null)
					{
						SingletonMonoBehaviour<MapEntityModel>.Instance.DestructEntity(entityData, true);
					}
					//如果该道具已经不存在且是不可重复领取的，则从集合中移除
					else if (!rewardData.Repeatable)
					{
						int index = -1;
						for (int i = 0; i < data.NonRepeatableRewards.Count; i++)
						{
							if (data.NonRepeatableRewards[i].InfoID.Equals(rewardData.ItemInfoID))
							{
								index = i;
								break;
							}
						}	
						if (index != -1)
						{
							data.NonRepeatableRewards.RemoveAt(index);
						}
					}
				}
				data.CurrentRewardList.Clear();
				//在检查是否可以生成基础奖励
				if (info.RepeatableRewards.Count > 0)
				{
					var normalItem = info.RepeatableRewards.GetRandomValue();
					// The integer Range excludes its upper bound, so a MaxAmount of 3 yields 1, 2
					// or 3.
					int amount = UnityEngine.Random.Range(1, normalItem.MaxAmount + 1);
					// The pooled list is returned when the using scope ends.
					using var temp = ListPool<MapEntityData>.Block(out var list);
					SingletonMonoBehaviour<MapEntityModel>.Instance.CreateEntityData(normalItem.InfoID,amount,list);
					foreach (var iter in list)
					{
						SingletonMonoBehaviour<MapModel>.Instance.MoveEntity(info.TargetLocationID,info.TargetRegionID,iter);
						var rewardData = new RewardData()
						{
							EntityID = iter.ID,
							ItemInfoID = normalItem.InfoID,
							Repeatable = true
						};
						data.CurrentRewardList.Add(rewardData);
					}
				}
				//检查是否可以生成随机奖励
				if (data.NonRepeatableRewards.Count > 0)
				{
					//从池中随机挑选一个->除了内部情报
					var randomItem = data.NonRepeatableRewards.GetRandomValue();
					// Value lies in [0,1], so a Probability of 0.3 succeeds about 30% of the time.
					// A failed roll places no special reward this quarter.
					if (UnityEngine.Random.value <= randomItem.Probability)
					{
						int amount = UnityEngine.Random.Range(1, randomItem.MaxAmount + 1);
						var itemInfo=SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(randomItem.InfoID);
						using var temp = ListPool<ItemData>.Block(out var list);
						// Items of type 2 get a random quality from 0 to 4, and all other items
						// get quality 0.
						if (itemInfo.Type == 2)
						{
							//生成武器，有一定品质
							SingletonMonoBehaviour<ItemModel>.Instance.GenerateItemDataFromInfo(randomItem.InfoID, list, amount,UnityEngine.Random.Range(0,5));
						}
						else
						{
							SingletonMonoBehaviour<ItemModel>.Instance.GenerateItemDataFromInfo(randomItem.InfoID, list, amount, 0);
						}
						foreach (var itemdata in list)
						{
							using var tempEntity = ListPool<MapEntityData>.Block(out var entityList);
							// Each generated item gets its own entity, created with that item's
							// amount and linked by item ID.
							SingletonMonoBehaviour<MapEntityModel>.Instance.CreateEntityData(randomItem.InfoID,itemdata.Amount,entityList,itemdata.ID);
							foreach (var iter in entityList)
							{
								SingletonMonoBehaviour<MapModel>.Instance.MoveEntity(info.TargetLocationID,info.TargetRegionID,iter);
								var rewardData = new RewardData()
								{
									EntityID = iter.ID,
									ItemInfoID = itemdata.InfoID,
									Repeatable = false
								};
								data.CurrentRewardList.Add(rewardData);
							}
						}
					}
				}
			}
		}
	}

	public void SaveByEditor()
	{
		// Writes the static game data back with index -1, the same slot that LoadGameData reads.
		Singleton<DataManager>.Instance.Save(mName, mGameData, DataType.Game, -1);
	}
}
