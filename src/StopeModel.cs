/*
 * Turns the workers of each mine into progress over game time. Init registers the model with
 * BuildingModel and subscribes to update, save and load events. LoadGameData must run before
 * AddBuilding, which builds one job for prospecting and one for every ore item of every product
 * table. LoadUserData must run before any mine lookup. Each GameUpdate converts every job's mining
 * speed into gain: prospecting fills ProspectProgress and adds ore stock for each whole floor,
 * while ore jobs turn gain into inventory items. A worker sits both in WorkerMap and in their
 * job's Workers list, and ScheduleChr, UnScheduleChr and StopeData.ChangeJob update both.
 */
using System.Collections.Generic;

/// <summary>
/// Runs the mines: workers prospect new floors, which uncovers ore veins, or mine the ore of a
/// vein into the inventory, at their mining speed over game time.
/// </summary>
public class StopeModel : ModelBase<StopeModel>, IBuildingModel
{
    /// <summary>
    /// Key of the prospecting job in JobDataMap and the WorkerMap value for prospectors; ore jobs
    /// are keyed by item ID instead.
    /// </summary>
    public const string ProspectID = "Prospect";

    private ILogService mLogService;
    public StopeGameData mGameData;
    public StopeUserData mUserData;

    /// <summary>
    /// Registers under BuildingType.Stope so building calls reach this model, and only subscribes
    /// to events; no data is loaded here.
    /// </summary>
    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Stope";
        BuildingModel.Instance.AddModel((int)BuildingType.Stope, this);
        EventDispatcher.AddListener("GameUpdate", GameUpdate);
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
    }

    public void LoadGameData()
    {
        mGameData = DataManager.Instance.Load<StopeGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    public void LoadUserData(int index)
    {
        mUserData = DataManager.Instance.Load<StopeUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            // A save without mine data starts with auto scheduling on, only operation 0
            // (prospecting in OperationList) chosen, and no mines.
            mUserData = new StopeUserData
            {
                AutoSchedule = true,
                AutoOperationList = new List<int> { 0 },
                StopeDataMap = new Dictionary<int, StopeData>(),
            };
        }
    }

    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// Returns null when the building has no mine data.
    /// </summary>
    public StopeData GetStopeData(int buildingID)
    {
        StopeData data;
        mUserData.StopeDataMap.TryGetValue(buildingID, out data);
        return data;
    }

    /// <summary>
    /// The job's gain per game minute: its working members' mining speed over its work load.
    /// </summary>
    public float GetGainPerMin(StopeJobData jobData)
    {
        // Only workers currently dispatched to mining add speed; others stay in the job but add
        // nothing. Example: two miners of speed 3 on a job of work load 60 give 6 / 60 = 0.1 per
        // minute, and a job with no working members gives 0.
        float speed = 0;
        for (int i = 0; i < jobData.Workers.Count; i++)
        {
            WorkData workData = SchoolModel.Instance.GetWorkData(jobData.Workers[i]);
            if (workData != null && workData.Dispatch == DispatchType.Mine)
            {
                speed += CharacterModel.Instance.GetChrByID(jobData.Workers[i]).GetWorkSpeed(DispatchType.Mine);
            }
        }
        return speed / jobData.WorkLoad;
    }

    /// <summary>
    /// A new worker starts prospecting; a returning one keeps their job.
    /// </summary>
    public void ScheduleChr(int buildingID, int chrID)
    {
        StopeData data = GetStopeData(buildingID);
        // A worker already in WorkerMap is returning, so they skip the skill and capacity checks
        // and keep their job.
        bool isNew = !data.WorkerMap.ContainsKey(chrID);
        if (isNew)
        {
            Character chr = CharacterModel.Instance.GetChrByID(chrID);
            if (!chr.CanWork((int)DispatchType.Mine))
            {
                RecordModel.Instance.AddRecord(RecordType.System, LocalizationManager.Instance.Format(ConstText.NoMatchedSkill, chr.GetName()));
                return;
            }
            // The capacity is the technology value truncated to int, so 4.9 allows four workers.
            if (data.WorkerMap.Count >= (int)TechnologyModel.Instance.GetValue("stope_workercount"))
            {
                RecordModel.Instance.AddRecord(RecordType.System, LocalizationManager.Instance.GetText(ConstText.WorkerInBuildingReachUpperLimit));
                return;
            }
            // New workers always start prospecting, and they are entered into both maps before
            // CharacterModel dispatches them.
            data.WorkerMap[chrID] = ProspectID;
            data.JobDataMap[ProspectID].Workers.Add(chrID);
        }
        CharacterModel.Instance.ScheduleChr(chrID, (int)DispatchType.Mine, buildingID);
        // Only a new worker gets a row created in the view.
        if (isNew)
        {
            EventDispatcher.Broadcast("Stope.InitWorkerItem", chrID);
        }
    }

    public void UnScheduleChr(int buildingID, int chrID)
    {
        StopeData data = GetStopeData(buildingID);
        string job;
        // A worker who is not in this mine is ignored, so a repeated call does nothing.
        if (data != null && data.WorkerMap.TryGetValue(chrID, out job))
        {
            data.WorkerMap.Remove(chrID);
            data.JobDataMap[job].Workers.Remove(chrID);
            CharacterModel.Instance.UnScheduleChr(chrID);
            EventDispatcher.Broadcast("Stope.RemoveWorkerItem", buildingID, chrID);
            EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
        }
    }

    public string GetDispatchName(int buildingID, int chrID)
    {
        WorkData workData = SchoolModel.Instance.GetWorkData(chrID);
        string job = GetStopeData(buildingID).WorkerMap[chrID];
        // A worker dispatched elsewhere shows the name of that dispatch instead of their mine job.
        if (workData.Dispatch != DispatchType.Mine)
        {
            return CharacterModel.Instance.GetDispatchNameByType((int)workData.Dispatch);
        }
        if (job == ProspectID)
        {
            return LocalizationManager.Instance.GetText(ConstText.StopeProspect);
        }
        // Ore jobs are keyed by item ID, so the job key also names the item.
        return LocalizationManager.Instance.Format(ConstText.StopeOperationText, ItemModel.Instance.GetItemInfoByID(job).GetName());
    }

    private void GameUpdate()
    {
        // Gain per minute times this delta is the work done in this update.
        float deltaTime = (float)TimeModel.Instance.DeltaGameTime;
        foreach (var pair in mUserData.StopeDataMap)
        {
            StopeData data = pair.Value;
            // A mine without workers skips both prospecting and mining.
            if (data.WorkerMap.Count == 0)
            {
                continue;
            }
            foreach (var job in data.JobDataMap)
            {
                if (job.Key == ProspectID)
                {
                    Prospect(data, GetGainPerMin(job.Value) * deltaTime);
                }
                else if (job.Value.ProductData.Stock > 0)
                {
                    // Ore jobs with no stock left are skipped entirely, so they add nothing to
                    // GainMap.
                    Mine(data, job.Key, job.Value, GetGainPerMin(job.Value) * deltaTime);
                }
            }
        }
    }

    /// <summary>
    /// A whole floor prospected adds the stock of one random ore of that floor's table.
    /// </summary>
    private void Prospect(StopeData data, float gain)
    {
        // Zero gain means no working prospectors, and returning here also skips the progress
        // broadcast.
        if (gain <= 0)
        {
            return;
        }
        // Progress is kept in percent of a floor, so a gain of 0.2 adds 20.
        data.ProspectProgress += gain * 100;
        if (data.ProspectProgress >= 100)
        {
            // At most one floor is gained per call. Subtracting instead of resetting keeps the
            // excess, so 130 becomes the next floor with 30 carried over.
            data.ProspectProgress -= 100;
            data.Floor++;
            // Floor 1 uses table 0, and floors past the end reuse the last table. For example,
            // with three tables floor 5 uses index 2.
            StopeProductInfo product = mGameData.ProductTable[System.Math.Min(data.Floor - 1, mGameData.ProductTable.Length - 1)];
            // Range with int bounds excludes the maximum, so any item of the table can be picked.
            // Its job exists because AddBuilding made one for every table item, and repeated finds
            // add up.
            string itemID = product.ItemInfoIDTable[UnityEngine.Random.Range(0, product.ItemInfoIDTable.Length)];
            data.JobDataMap[itemID].ProductData.Stock += product.Stock;
            EventDispatcher.Broadcast("Stope.UpdateDiscoveredOreInfo", data.ID, itemID);
        }
        EventDispatcher.Broadcast("Stope.UpdateProspectorProgress", data.ID);
    }

    private void Mine(StopeData data, string itemID, StopeJobData jobData, float gain)
    {
        float total;
        // TryGetValue leaves total at 0 for an item that has not been mined before.
        data.GainMap.TryGetValue(itemID, out total);
        total += gain;
        // Only whole items leave, and the fraction stays in GainMap. Example: 0.7 stored plus 0.6
        // gives 1.3, so one item is made and 0.3 is kept. Stock caps the amount, so 3.5 against a
        // stock of 2 yields 2 and keeps 1.5.
        int amount = System.Math.Min((int)total, jobData.ProductData.Stock);
        if (amount > 0)
        {
            total -= amount;
            jobData.ProductData.Stock -= amount;
            ItemModel.Instance.CreateItemInInventory(itemID, amount);
            EventDispatcher.Broadcast("Stope.UpdateDiscoveredOreInfo", data.ID, itemID);
        }
        // Written back on every call, including calls where nothing was produced.
        data.GainMap[itemID] = total;
    }

    public void AddBuilding(int buildingID)
    {
        // Floor starts at 0, so the first floor prospected is floor 1.
        var data = new StopeData
        {
            ID = buildingID,
            WorkerMap = new Dictionary<int, string>(),
            JobDataMap = new Dictionary<string, StopeJobData>(),
            GainMap = new Dictionary<string, float>(),
        };
        data.JobDataMap[ProspectID] = new StopeJobData
        {
            ProductData = new StopeProductData(),
            Threshold = mGameData.ProspectThreshold,
            WorkLoad = mGameData.ProspectWorkLoad,
            Workers = new List<int>(),
        };
        // Every item of every product table gets a job up front, so Prospect can add stock to any
        // of them. An item listed in two tables keeps the settings of the later table.
        foreach (var product in mGameData.ProductTable)
        {
            foreach (var itemID in product.ItemInfoIDTable)
            {
                data.JobDataMap[itemID] = new StopeJobData
                {
                    ProductData = new StopeProductData(),
                    Threshold = product.Threshold,
                    WorkLoad = product.WorkLoad,
                    Workers = new List<int>(),
                };
            }
        }
        // Replaces any data already stored under this building ID.
        mUserData.StopeDataMap[buildingID] = data;
    }

    public void OnBuildingDestroyed(int buildingID)
    {
        StopeData data = GetStopeData(buildingID);
        // Every worker of every job is released from CharacterModel before that job's Clear. The
        // mine's entry stays in StopeDataMap.
        foreach (var job in data.JobDataMap)
        {
            for (int i = 0; i < job.Value.Workers.Count; i++)
            {
                CharacterModel.Instance.UnScheduleChr(job.Value.Workers[i]);
            }
            job.Value.Clear();
        }
        data.WorkerMap.Clear();
        EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
    }

    public int GetChrCount(int buildingID)
    {
        return GetStopeData(buildingID).WorkerMap.Count;
    }

    /// <summary>
    /// Leaving the school is handled as an unschedule from this mine.
    /// </summary>
    public void OnDiscipleQuitSchool(int buildingID, int chrID)
    {
        UnScheduleChr(buildingID, chrID);
    }

    public bool IsWorking(int buildingID)
    {
        // Returns true as soon as one worker is currently dispatched to mining, so an empty mine
        // is not working.
        foreach (var pair in GetStopeData(buildingID).WorkerMap)
        {
            if (SchoolModel.Instance.GetWorkData(pair.Key).Dispatch == DispatchType.Mine)
            {
                return true;
            }
        }
        return false;
    }
}
