/*
 * Keeps one ProduceData per production building in the user save and drives them through global
 * events. It registers itself with BuildingModel for five building types, loads game and user data
 * on the load events, writes user data on SaveGame, and calls UpdateStates on every ProduceData on
 * each GameUpdate. ScheduleChr and UnScheduleChr keep WorkerChrList in step with CharacterModel's
 * schedule and broadcast UI refresh events. GameUpdate and GetProduceData read mUserData, so
 * LoadUserData must run before either.
 */
using System.Collections.Generic;
using CF;

public class ProduceModel : ModelBase<ProduceModel>, IBuildingModel
{
	ILogService mLogService = null;
	ProduceUserData mUserData = null;
	ProduceGameData mGameData = null;

	/// <summary>
	/// Writes user data to the save slot passed by the SaveGame event.
	/// </summary>
	void Save(int index)
	{
		DataManager.Instance.Save(mName, mUserData, DataType.User, index);
	}

	/// <summary>
	/// Read from game data, so it is only available after LoadGameData succeeds.
	/// </summary>
	public int MaxCountPerQueue
	{
		get { return mGameData.MaxCountPerQueue; }
	}

	public void Init(ILogService logService)
	{
		base.Init();
		mLogService = logService;
		// mName keys every DataManager load and save, so it is set before the load listeners can
		// fire.
		mName = "Produce";
		foreach (var type in new[] { CityBuildType.Kitchen, CityBuildType.Alchemy, CityBuildType.Workshop, CityBuildType.Smithy, CityBuildType.Forge })
		{
			BuildingModel.Instance.AddModel((int)type, this);
		}

		CF.Events.EventDispatcher.AddListener("GameUpdate", GameUpdate);
		CF.Events.EventDispatcher.AddListener<int>("SaveGame", Save);
		CF.Events.EventDispatcher.AddListener("LoadGameData", LoadGameData);
		CF.Events.EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
	}

	public void LoadGameData()
	{
		mGameData = DataManager.Instance.Load<ProduceGameData>(mName, DataType.Game);
		if (mGameData == null)
		{
			mLogService.LogError(mName + "Model 游戏数据加载失败");
		}
	}

	/// <summary>
	/// A slot with no saved data starts with an empty building map instead of null.
	/// </summary>
	public void LoadUserData(int index)
	{
		mUserData = DataManager.Instance.Load<ProduceUserData>(mName, DataType.User, index);
		if (mUserData == null)
		{
			mUserData = new ProduceUserData() { ProduceDataMap = new Dictionary<int, ProduceData>() };
		}
	}

	public void ScheduleChr(int buildingID, int chrID)
	{
		var produceData = GetProduceData(buildingID);
		var buildingData = BuildingModel.Instance.GetBuildingDataByID(buildingID);
		var buildingInfo = BuildingModel.Instance.GetBuildingInfoByID(buildingData.InfoID);
		var recipeTypeInfo = RecipeModel.Instance.GetRecipeTypeInfo(buildingInfo.RecipeType);
		if (produceData == null)
		{
			return;
		}
		// Capacity is the same technology value GetMaxWorkerCount returns; reaching it only posts
		// a system record.
		int workerCount = (int)TechnologyModel.Instance.GetValue(recipeTypeInfo.TechValueWorkerCount);
		if (produceData.WorkerChrList.Count >= workerCount)
		{
			var record = LocalizationManager.Instance.GetText(ConstText.WorkerInBuildingReachUpperLimit);
			RecordModel.Instance.AddRecord(RecordType.System, record);
		}
		else
		{
			ProduceWorkData workData;
			// A character with no entry is new to this building. It must be able to work the
			// dispatch type, gets fresh work data with no recipe, and at once tries to take a
			// queued product so it starts busy when possible.
			if (!produceData.DispatchedChrMap.TryGetValue(chrID, out workData))
			{
				var chr = CharacterModel.Instance.GetChrByID(chrID);
				var dispatchType = (int)recipeTypeInfo.Dispatch;
				if (chr.CanWork(dispatchType))
				{
					workData = new ProduceWorkData() { ChrID = chrID, CheckTime = 0, CurrentWorkAmount = 0, RecipeID = -1 };
					produceData.DispatchedChrMap[chrID] = workData;
					produceData.WorkerChrList.Add(chrID);
					produceData.TryProduce(chrID);
					CharacterModel.Instance.ScheduleChr(chrID, dispatchType, buildingID);
					CF.Events.EventDispatcher.Broadcast("Produce.AddChrItem", buildingID, chrID);
					CF.Events.EventDispatcher.Broadcast("Produce.UpdateProducingList", buildingID);
					CF.Events.EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
				}
				else
				{
					var infoText = LocalizationManager.Instance.Format(ConstText.NoMatchedSkill, chr.GetName());
					RecordModel.Instance.AddRecord(RecordType.System, infoText);
				}
			}
			else
			{
				// An existing entry, left by UnScheduleChr or StopWork, is reused as is, so the
				// worker resumes its earlier recipe and progress without the CanWork check.
				produceData.WorkerChrList.Add(chrID);
				var dispatchType = (int)recipeTypeInfo.Dispatch;
				CharacterModel.Instance.ScheduleChr(chrID, dispatchType, buildingID);
				CF.Events.EventDispatcher.Broadcast("Produce.AddChrItem", buildingID, chrID);
				CF.Events.EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
			}
		}
		// Sent even when the character was refused.
		CF.Events.EventDispatcher.Broadcast("Character.UpdateDispatch", chrID);
	}

	/// <summary>
	/// Keeps the DispatchedChrMap entry, unlike OnDiscipleQuitSchool, so a later ScheduleChr
	/// resumes the saved progress.
	/// </summary>
	public void UnScheduleChr(int buildingID, int chrID)
	{
		var produceData = GetProduceData(buildingID);
		if (produceData != null)
		{
			produceData.WorkerChrList.Remove(chrID);
			CharacterModel.Instance.UnScheduleChr(chrID);
			CF.Events.EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
			CF.Events.EventDispatcher.Broadcast("Produce.RemoveChrItem ", buildingID, chrID);
			CF.Events.EventDispatcher.Broadcast("Produce.UpdateProducingList", buildingID);
		}
	}

	/// <summary>
	/// 弟子离开门派
	/// </summary>
	public void OnDiscipleQuitSchool(int buildingID, int chrID)
	{
		var produceData = GetProduceData(buildingID);
		if (produceData != null)
		{
			produceData.WorkerChrList.Remove(chrID);
			produceData.DispatchedChrMap.Remove(chrID);
			CharacterModel.Instance.UnScheduleChr(chrID);
			CF.Events.EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
			CF.Events.EventDispatcher.Broadcast("Produce.RemoveChrItem ", buildingID, chrID);
			CF.Events.EventDispatcher.Broadcast("Produce.UpdateProducingList", buildingID);
		}
	}

	/// <summary>
	/// Runs each building's UpdateStates in map order.
	/// </summary>
	void GameUpdate()
	{
		foreach (var kv in mUserData.ProduceDataMap)
		{
			var produceData = kv.Value;
			produceData.UpdateStates();
		}
	}

	/// <summary>
	/// Replaces any existing entry for the same ID with an empty queue and no workers.
	/// </summary>
	public void AddBuilding(int buildingID)
	{
		var scheduleData = new ProduceData()
		{
			ID = buildingID,
			DispatchedChrMap = new Dictionary<int, ProduceWorkData>(),
			ProductList = new List<PendingProduct>(),
			WorkerChrList = new List<int>()
		};
		mUserData.ProduceDataMap[buildingID] = scheduleData;
	}

	public List<int> GetChrList(int buildingID)
	{
		var workList = GetProduceData(buildingID);
		return workList.WorkerChrList;
	}

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for a building never passed to
	/// AddBuilding.
	/// </summary>
	public ProduceData GetProduceData(int buildingID)
	{
		return mUserData.ProduceDataMap[buildingID];
	}

	/// <summary>
	/// Only stops the workers; the building's ProduceData stays in the map.
	/// </summary>
	public void OnBuildingDestroyed(int buildingID)
	{
		var produceData = GetProduceData(buildingID);
		produceData.StopWork();
		CF.Events.EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
	}

	/// <summary>
	/// Counts every character with work data here, including unscheduled ones, so it can exceed
	/// GetWorkerCount.
	/// </summary>
	public int GetChrCount(int buildingID)
	{
		return GetProduceData(buildingID).DispatchedChrMap.Count;
	}

	/// <summary>
	/// Returns one of three texts: the name of whatever other dispatch the character is on, the
	/// idle text when it holds no recipe, or the work text formatted with the item being made.
	/// </summary>
	public string GetDispatchName(int buildingID, int chrID)
	{
		var workData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chrID);
		var produceData = GetProduceData(buildingID);
		var buildingData = BuildingModel.Instance.GetBuildingDataByID(buildingID);
		var buildingInfo = BuildingModel.Instance.GetBuildingInfoByID(buildingData.InfoID);
		var recipeTypeInfo = RecipeModel.Instance.GetRecipeTypeInfo(buildingInfo.RecipeType);
		var dispatch = recipeTypeInfo.Dispatch;
		if (workData.Dispatch != dispatch)
		{
			return CharacterModel.Instance.GetDispatchNameByType((int)workData.Dispatch);
		}
		var chrWork = produceData.DispatchedChrMap[chrID];
		if (chrWork.RecipeID < 0)
		{
			return LocalizationManager.Instance.GetText(recipeTypeInfo.DispatchFreeText);
		}
		var recipeInfo = RecipeModel.Instance.GetRecipeInfoByID(chrWork.RecipeID);
		var itemModel = ItemModel.Instance;
		var itemInfo = itemModel.GetItemInfoByID(recipeInfo.ItemInfoID);
		var itemName = itemInfo.GetName();
		return LocalizationManager.Instance.Format(recipeTypeInfo.DispatchWorkText, itemName);
	}

	/// <summary>
	/// True when at least one listed worker's current school dispatch matches the building's
	/// dispatch type.
	/// </summary>
	public bool IsWorking(int buildingID)
	{
		var isWorking = false;
		var produceData = GetProduceData(buildingID);
		var buildingData = BuildingModel.Instance.GetBuildingDataByID(buildingID);
		var buildingInfo = BuildingModel.Instance.GetBuildingInfoByID(buildingData.InfoID);
		var recipeTypeInfo = RecipeModel.Instance.GetRecipeTypeInfo(buildingInfo.RecipeType);
		for (int i = 0; i < produceData.WorkerChrList.Count; i++)
		{
			int chrID = produceData.WorkerChrList[i];
			var workData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chrID);
			if (workData.Dispatch == recipeTypeInfo.Dispatch)
			{
				isWorking = true;
				break;
			}
		}
		return isWorking;
	}

	/// <summary>
	/// Runs TryProduce's checks without changing anything. The building must be under capacity, and
	/// the character must either already hold a recipe or match a live queue entry that passes the
	/// skill-level, BuildingHasDecoration and material checks. An empty queue with no recipe in
	/// hand gives false.
	/// </summary>
	public bool CanSchedule(int buildingID, int chrID)
	{
		var workMaxCount = GetMaxWorkerCount(buildingID);
		var produceData = GetProduceData(buildingID);
		if (produceData != null && produceData.GetWorkerCount() < workMaxCount)
		{
			ProduceWorkData workData;
			if (produceData.DispatchedChrMap.TryGetValue(chrID, out workData))
			{
				if (workData.RecipeID >= 0)
				{
					return true;
				}
			}
			for (int i = 0; i < produceData.ProductList.Count; i++)
			{
				var product = produceData.ProductList[i];
				if (product.PlannedAmount <= 0 && product.Repeat == false)
				{
					continue;
				}
				var chrData = CharacterModel.Instance.GetChrByID(chrID);
				if (chrData != null)
				{
					var recipeInfo = RecipeModel.Instance.GetRecipeInfoByID(product.RecipeID);
					var recipeTypeInfo = RecipeModel.Instance.GetRecipeTypeInfo(recipeInfo.RecipeType);
					var skillData = chrData.GetSkillData(recipeTypeInfo.Skill);
					if (skillData.Level >= recipeInfo.RequiredSkillLevel)
					{
						var recipeModel = RecipeModel.Instance;
						if (recipeModel.BuildingHasDecoration(buildingID, product.RecipeID))
						{
							if (ItemModel.Instance.CheckRecipeMaterial(product.RecipeID))
							{
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	public int GetMaxWorkerCount(int buildingID)
	{
		var buildingData = BuildingModel.Instance.GetBuildingDataByID(buildingID);
		var buildingInfo = BuildingModel.Instance.GetBuildingInfoByID(buildingData.InfoID);
		var recipeTypeInfo = RecipeModel.Instance.GetRecipeTypeInfo(buildingInfo.RecipeType);
		// The technology value is truncated, so 2.9 allows two workers.
		int workMaxCount = (int)TechnologyModel.Instance.GetValue(recipeTypeInfo.TechValueWorkerCount);
		return workMaxCount;
	}
}
