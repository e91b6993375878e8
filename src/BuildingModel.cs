/*
 * Keeps the school's buildings and moves their construction forward on each game tick. Init
 * subscribes to the update, save and load events. Game data (building infos and property text IDs)
 * must be loaded before any info lookup, and user data holds the building records and the next ID
 * to hand out. AddBuilding lays out a building in the Building status; each GameUpdate its listed
 * builders add progress, and when that reaches the info's TotalProgress the builders are released
 * and the building goes to the per-type model registered through AddModel, if there is one.
 * Triggers fire at construction start and finish through a pooled context.
 */
using System.Collections.Generic;

/// <summary>
/// Holds the school's buildings: their infos, construction by scheduled builders, durability,
/// decorations and the model that runs each building type (IBuildingModel, keyed by info ID).
/// </summary>
public class BuildingModel : ModelBase<BuildingModel>
{
    private ILogService mLogService;
    public BuildingGameData mGameData;
    public BuildingUserData mUserData;
    /// <summary>
    /// Save writes only mUserData, so this map is not stored with a save and exists only through
    /// AddModel calls.
    /// </summary>
    private Dictionary<int, IBuildingModel> mModelMap = new Dictionary<int, IBuildingModel>();

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Building";
        // SaveGame and LoadUserData pass the save slot index to their handlers.
        EventDispatcher.AddListener("GameUpdate", GameUpdate);
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
    }

    public void LoadGameData()
    {
        // mName is the data key for both loading and saving, so it has to be set before these
        // handlers run.
        mGameData = DataManager.Instance.Load<BuildingGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    public void LoadUserData(int index)
    {
        mUserData = DataManager.Instance.Load<BuildingUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            // A slot with no saved buildings starts empty with NextID at 0, so the first building
            // laid out gets ID 0.
            mUserData = new BuildingUserData { BuildingDataMap = new Dictionary<int, BuildingData>() };
        }
    }

    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// Registers the model that runs the buildings of an info ID.
    /// </summary>
    public void AddModel(int infoID, IBuildingModel model)
    {
        mModelMap[infoID] = model;
    }

    public IBuildingModel GetModel(int infoID)
    {
        IBuildingModel model;
        // TryGetValue leaves model null when no model is registered for the info ID, and
        // FinishBuilding relies on ?. for that case.
        mModelMap.TryGetValue(infoID, out model);
        return model;
    }

    public BuildingInfo GetBuildingInfoByID(int infoID)
    {
        BuildingInfo info;
        mGameData.BuildingInfoMap.TryGetValue(infoID, out info);
        return info;
    }

    public BuildingData GetBuildingDataByID(int buildingID)
    {
        BuildingData data;
        mUserData.BuildingDataMap.TryGetValue(buildingID, out data);
        return data;
    }

    public Dictionary<int, BuildingData> GetAllBuildingData()
    {
        return mUserData.BuildingDataMap;
    }

    public void GetBuildingDataListByStatus(List<BuildingData> list, CityBuildStatus status)
    {
        // Matches are appended to whatever the caller's list already holds; the list is not
        // cleared here.
        foreach (var pair in mUserData.BuildingDataMap)
        {
            if (pair.Value.BuildStatus == (int)status)
            {
                list.Add(pair.Value);
            }
        }
    }

    public int GetBuildingCount(int infoID)
    {
        int count = 0;
        foreach (var pair in mUserData.BuildingDataMap)
        {
            if (pair.Value.InfoID == infoID)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// The first finished, unbroken building of the info ID, or -1.
    /// </summary>
    public int GetAvailableBuilding(int infoID)
    {
        foreach (var pair in mUserData.BuildingDataMap)
        {
            BuildingData data = pair.Value;
            // A building still under construction or at Durability 0 does not count. A broken
            // building therefore stops satisfying RelyBuildings in GetBuildRefusal until FixBuild
            // restores it.
            if (data.InfoID == infoID && data.BuildStatus == (int)CityBuildStatus.Finished && data.Durability > 0)
            {
                return data.ID;
            }
        }
        return -1;
    }

    public string GetBuildingName(int infoID)
    {
        return LocalizationManager.Instance.GetText(GetBuildingInfoByID(infoID).NameID);
    }

    /// <summary>
    /// Why a building of the info ID cannot be laid out now, or null: it needs its cost in money
    /// and its materials in store, fewer than its MaxCount built, the buildings it relies on
    /// finished and the technology flags it relies on.
    /// </summary>
    public string GetBuildRefusal(int infoID)
    {
        var info = GetBuildingInfoByID(infoID);
        var loc = LocalizationManager.Instance;
        // Checks run in this order and only the first failure is reported. With both too little
        // money and a missing material, only the money message comes back.
        if (ItemModel.Instance.GetMoney() < info.Cost)
        {
            return loc.Format(ConstText.CityBuildLackMoney, ItemModel.Instance.GetMoneyName(), info.Cost);
        }
        foreach (var pair in info.MaterialMap)
        {
            if (ItemModel.Instance.GetInventoryItemAmount(pair.Key) < pair.Value)
            {
                return loc.Format(ConstText.CityBuildLackMaterial, ItemModel.Instance.GetItemInfoByID(pair.Key).GetName(), pair.Value);
            }
        }
        // GetBuildingCount ignores status, so unfinished buildings of the info also count toward
        // MaxCount.
        if (GetBuildingCount(infoID) >= info.MaxCount)
        {
            return loc.Format(ConstText.CityBuildMaxCount, GetBuildingName(infoID), info.MaxCount);
        }
        foreach (int relyID in info.RelyBuildings)
        {
            if (GetAvailableBuilding(relyID) == -1)
            {
                return loc.Format(ConstText.CityBuildRelyBuilding, GetBuildingName(relyID));
            }
        }
        foreach (string flag in info.RelyTechFlags)
        {
            if (!TechnologyModel.Instance.GetFlag(flag))
            {
                return loc.GetText(ConstText.CityBuildRelyTech);
            }
        }
        return null;
    }

    /// <summary>
    /// Lays out a new building of the info ID; it waits for builders.
    /// </summary>
    public BuildingData AddBuilding(int infoID)
    {
        // ID takes the current NextID and then increments it (NextID 5 gives building 5 and leaves
        // NextID at 6), so IDs of cancelled buildings are not handed out again.
        var data = new BuildingData
        {
            ID = mUserData.NextID++,
            InfoID = infoID,
            BuildStatus = (int)CityBuildStatus.Building,
            BuildProgress = 0,
            Durability = 100,
            ChrList = new List<int>(),
            DecorationList = new List<string>(),
        };
        mUserData.BuildingDataMap[data.ID] = data;
        TriggerBuildingEvent(CustomFunctionType.SpecificBuildingStart, data);
        return data;
    }

    public void CancelConstruct(int buildingID)
    {
        BuildingData data = GetBuildingDataByID(buildingID);
        // Every scheduled builder is released before the record is removed, so no character stays
        // dispatched to a building ID that no longer resolves.
        for (int i = 0; i < data.ChrList.Count; i++)
        {
            CharacterModel.Instance.UnScheduleChr(data.ChrList[i]);
        }
        data.ChrList.Clear();
        mUserData.BuildingDataMap.Remove(buildingID);
    }

    public void ScheduleConstruction(int buildingID, int chrID)
    {
        BuildingData data = GetBuildingDataByID(buildingID);
        // A builder already on this site skips the release and is not added twice; he is only
        // scheduled again and the list update is broadcast.
        if (!data.ChrList.Contains(chrID))
        {
            // His old job is let go first, as the schedule does; a builder leaves his old site
            // here, so that the construction screen sending him stays open.
            int oldID = SchoolModel.Instance.GetWorkData(chrID).ScheduleBuildingID;
            // If the old ID resolves to no building, ?. yields null, which is not equal to
            // Building, so the else branch releases the character through ScheduleModel.
            if (GetBuildingDataByID(oldID)?.BuildStatus == (int)CityBuildStatus.Building)
            {
                UnScheduleConstruction(oldID, chrID);
            }
            else
            {
                ScheduleModel.Instance.UnScheduleChr(chrID);
            }
            data.ChrList.Add(chrID);
        }
        // Scheduling comes after the release above so that the new Build dispatch is not undone by
        // it.
        CharacterModel.Instance.ScheduleChr(chrID, (int)DispatchType.Build, buildingID);
        EventDispatcher.Broadcast("Building.UpdateChrList", buildingID);
    }

    public void UnScheduleConstruction(int buildingID, int chrID)
    {
        BuildingData data = GetBuildingDataByID(buildingID);
        data.ChrList.Remove(chrID);
        CharacterModel.Instance.UnScheduleChr(chrID);
        EventDispatcher.Broadcast("Building.UpdateChrList", buildingID);
    }

    /// <summary>
    /// Builders add their build speed times the game time passed; a building whose progress
    /// reaches its total is finished and handed to its model.
    /// </summary>
    private void GameUpdate()
    {
        using (ListPool<BuildingData>.Block(out List<BuildingData> buildList))
        {
            GetBuildingDataListByStatus(buildList, CityBuildStatus.Building);
            for (int i = 0; i < buildList.Count; i++)
            {
                BuildingData data = buildList[i];
                for (int j = 0; j < data.ChrList.Count; j++)
                {
                    WorkData workData = SchoolModel.Instance.GetWorkData(data.ChrList[j]);
                    // Only listed builders whose current dispatch is Build add progress. For
                    // example, a build speed of 1.5 and a DeltaGameTime of 2 add 3 progress for
                    // that builder on this tick.
                    if (workData != null && workData.Dispatch == DispatchType.Build)
                    {
                        Character chr = CharacterModel.Instance.GetChrByID(data.ChrList[j]);
                        data.BuildProgress += chr.GetWorkSpeed(DispatchType.Build) * (float)TimeModel.Instance.DeltaGameTime;
                    }
                }

                // The check runs on every tick even when no builder contributes, so a building
                // whose progress already reaches its total finishes without anyone working.
                if (data.BuildProgress >= GetBuildingInfoByID(data.InfoID).TotalProgress)
                {
                    FinishBuilding(data);
                }
            }
        }
    }

    private void FinishBuilding(BuildingData data)
    {
        data.BuildStatus = (int)CityBuildStatus.Finished;
        // Overshoot is clamped to the total: with a total of 100 and progress of 103, the stored
        // progress is 100.
        data.BuildProgress = GetBuildingInfoByID(data.InfoID).TotalProgress;
        for (int i = 0; i < data.ChrList.Count; i++)
        {
            CharacterModel.Instance.UnScheduleChr(data.ChrList[i]);
        }
        data.ChrList.Clear();
        // A building with no model registered for its info ID still finishes; only this hand-off
        // is skipped.
        GetModel(data.InfoID)?.AddBuilding(data.ID);
        EventDispatcher.Broadcast("Building.FinishBuilding", data.ID);
        EventDispatcher.Broadcast("Building.UpdateBuildingItem", data.ID);
        TriggerBuildingEvent(CustomFunctionType.SpecificBuildingDone, data);
    }

    private void TriggerBuildingEvent(CustomFunctionType eventType, BuildingData data)
    {
        // The context comes from ContextModel and is recycled as soon as TriggerEvent returns, so
        // it is only valid while the trigger runs.
        var context = ContextModel.Instance.GetContext();
        context.SetObjectArg(ContextArgType.TriggerBuilding, data);
        TriggerModel.Instance.TriggerEvent(eventType, context);
        ContextModel.Instance.Recycle(context);
    }

    /// <summary>
    /// Repairs the building to full durability if the inventory holds the materials.
    /// </summary>
    public void FixBuild(BuildingData data, Dictionary<string, int> materialMap)
    {
        // Every material is checked before any is consumed, so a shortage of one leaves the
        // inventory untouched. An empty map repairs the building at no cost.
        foreach (var pair in materialMap)
        {
            if (ItemModel.Instance.GetInventoryItemAmount(pair.Key) < pair.Value)
            {
                return;
            }
        }
        foreach (var pair in materialMap)
        {
            ItemModel.Instance.ConsumeInventoryItemByInfoID(pair.Key, pair.Value);
        }
        // Repair always restores full durability, the same 100 that AddBuilding starts with,
        // however low the durability was.
        data.Durability = 100;
        EventDispatcher.Broadcast("Building.UpdateDurability", data.ID, data.Durability);
    }

    public bool HasDecoration(int buildingID, string itemInfoID)
    {
        // GetBuildingDataByID returns null for an unknown ID, so these accessors need an existing
        // building ID.
        return GetBuildingDataByID(buildingID).DecorationList.Contains(itemInfoID);
    }

    public int GetBuildingSelectedToggleIdx(int buildingID)
    {
        return GetBuildingDataByID(buildingID).SelectedToggleIdx;
    }

    public void SetBuildingSelectedToggleIdx(int buildingID, int idx)
    {
        GetBuildingDataByID(buildingID).SelectedToggleIdx = idx;
    }

    /// <summary>
    /// A building under construction opens the construction screen, a finished one its own.
    /// </summary>
    public void OpenBuildingUI(int buildingID)
    {
        BuildingData data = GetBuildingDataByID(buildingID);
        // The construction screen receives the building ID, and a finished building opens the
        // panel named by its info's panelEnum.
        if (data.BuildStatus == (int)CityBuildStatus.Building)
        {
            UIManager.Instance.OpenUnique(PanelEnum.BuildingConstruction, buildingID);
        }
        else
        {
            UIManager.Instance.OpenUnique(GetBuildingInfoByID(data.InfoID).panelEnum, buildingID);
        }
    }

    public string GetPropertyName(string propName)
    {
        // The dictionary indexer throws KeyNotFoundException for a property name that is missing
        // from the game data.
        return LocalizationManager.Instance.GetText(mGameData.PropertyNameMap[propName]);
    }
}
