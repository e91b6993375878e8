/*
 * Runs every farm's fields through a crop cycle of waiting for seed, seeding, growing, ripe and
 * back again, with each character assigned to one field through DispatchedChrMap. GameUpdate
 * gathers elapsed game time and, once a unit has built up, grows crops, counts fields needing
 * attention for the UI and advances each worker's task. A finished task frees the worker, who
 * TryWork hands the next suitable field or who is unscheduled. OnDayChanged pauses or resumes
 * growth by season, random events halt growth until a worker clears them, and a locust plague,
 * checked against TotalMinutes outside winter, wipes every crop that isn't being seeded.
 */
using System.Collections.Generic;
using UnityEngine;

public class FarmModel : ModelBase<FarmModel>, IBuildingModel
{
    private ILogService mLogService;

    public FarmUserData mUserData;

    public FarmGameData mGameData;

    /// <summary>
    /// Number of fields across all farms that need work or are held by an event, recounted on each
    /// step and unchanged between steps.
    /// </summary>
    public int PendingCount { get; private set; }

    /// <summary>
    /// Number of fields paused because the current season doesn't suit their crop.
    /// </summary>
    public int StopGrowingCount { get; private set; }

    /// <summary>
    /// Set when some field is waiting for a seed that isn't in stock.
    /// </summary>
    public bool LackSeed { get; private set; }

    /// <summary>
    /// Game time since the last step; growth and work progress are scaled by it, so a longer step
    /// moves crops further at once.
    /// </summary>
    private float mElapsedTime;

    private void GameUpdate()
    {
        // Added once per update, and the counters cleared once, so every farm takes the same step.
        mElapsedTime += SingletonMonoBehaviour<TimeModel>.Instance.DeltaGameTime;
        if (mElapsedTime >= 1f)
        {
            PendingCount = 0;
            StopGrowingCount = 0;
            LackSeed = false;
        }
        foreach (FarmData farmData in mUserData.FarmDataMap.Values)
        {
            if (mElapsedTime >= 1f)
            {
                for (int i = 0; i < farmData.FieldDataList.Count; i++)
                {
                    FieldData fieldData = farmData.FieldDataList[i];
                    if (fieldData.Crop != null)
                    {
                        // Each field with a crop falls into one branch: paused fields and growing
                        // fields with an event are counted, a growing field with no event grows,
                        // and Seeding, Riped and other states land in the last branch as pending.
                        if (fieldData.Crop.Status == (int)CropState.NotEnoughTime)
                        {
                            StopGrowingCount++;
                        }
                        else if (fieldData.Crop.Status == (int)CropState.Growing)
                        {
                            if (fieldData.Crop.EventType != (int)RandomEvent.None)
                            {
                                PendingCount++;
                            }
                            else
                            {
                                UpdateCropGrowth(farmData, fieldData);
                            }
                        }
                        else if (fieldData.Crop.Status == (int)CropState.WaitSeeding)
                        {
                            CropInfo info = GetCropInfo(fieldData.Crop.CropType);
                            // A field waiting for seed counts as pending only if a seed is in
                            // stock; otherwise it just raises LackSeed.
                            if (SingletonMonoBehaviour<ItemModel>.Instance.GetInventoryItemAmount(info.SeedID) <= 0)
                            {
                                LackSeed = true;
                            }
                            else
                            {
                                PendingCount++;
                            }
                        }
                        else
                        {
                            PendingCount++;
                        }
                    }
                }

                // 處理工作
                using (ListPool<int>.Block(out List<int> workingChrIDs))
                {
                    // IDs are copied out first because the work handlers can reassign or remove a
                    // character's entry in DispatchedChrMap, and the loop must not enumerate the
                    // dictionary while it changes.
                    foreach (KeyValuePair<int, int> dispatch in farmData.DispatchedChrMap)
                    {
                        workingChrIDs.Add(dispatch.Key);
                    }
                    for (int i = 0; i < workingChrIDs.Count; i++)
                    {
                        int chrID = workingChrIDs[i];
                        WorkData workData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chrID);
                        if (workData.Dispatch == DispatchType.Cultivate)
                        {
                            int fieldIdx = farmData.DispatchedChrMap[chrID];
                            FieldData fieldData = farmData.FieldDataList[fieldIdx];
                            if (fieldData.Crop != null)
                            {
                                // Work clears events on growing fields and moves Seeding and Riped
                                // fields forward; no other state needs work here.
                                if (fieldData.Crop.Status == (int)CropState.Growing && fieldData.Crop.EventType != (int)RandomEvent.None)
                                {
                                    UpdateGrowingEvent(farmData, fieldData);
                                }
                                else if (fieldData.Crop.Status == (int)CropState.Seeding || fieldData.Crop.Status == (int)CropState.Riped)
                                {
                                    ProccessNotGrowingCrop(farmData, fieldData);
                                }
                            }
                        }
                    }
                }
            }

            // 蝗災判定
            if (mUserData.NextLocustPlagueTime != 0 && SingletonMonoBehaviour<TimeModel>.Instance.TotalMinutes >= mUserData.NextLocustPlagueTime)
            {
                // The check sits inside the farm loop, but the first farm to pass it moves
                // NextLocustPlagueTime forward, so later farms in the same update skip it;
                // LocustPlague itself covers every farm. The default of 0 in new user data turns
                // the check off until AddBuilding sets a time.
                if (SingletonMonoBehaviour<TimeModel>.Instance.mUserData.Season != (int)Season.Winter)
                {
                    if (Random.value < mGameData.LocustPlagueChance)
                    {
                        LocustPlague();
                    }
                }
                // Winter still reschedules; the next check comes LocustPlagueInterval scaled by a
                // factor from 0.9 to 1.1 and rounded up, so an interval of 1000 lands roughly 900
                // to 1100 after the current TotalMinutes.
                mUserData.NextLocustPlagueTime = (Mathf.CeilToInt(mGameData.LocustPlagueInterval * Random.Range(0.9f, 1.1f)) + SingletonMonoBehaviour<TimeModel>.Instance.TotalMinutes);
            }
        }
        // Reset only after every farm's growth and work have used the accumulated delta.
        if (mElapsedTime >= 1f)
        {
            mElapsedTime = 0;
        }
    }

    /// <summary>
    /// Once a day, a paused crop whose type lists the current season resumes growing, and a growing
    /// crop in any other season pauses; a worker on a newly paused field is freed and either given
    /// another field or unscheduled.
    /// </summary>
    private void OnDayChanged()
    {
        foreach (FarmData farmData in mUserData.FarmDataMap.Values)
        {
            for (int i = 0; i < farmData.FieldDataList.Count; i++)
            {
                FieldData fieldData = farmData.FieldDataList[i];
                if (fieldData.Crop != null)
                {
                    CropInfo cropInfo = GetCropInfo(fieldData.Crop.CropType);
                    bool isGrowableSeason = false;
                    for (int j = 0; j < cropInfo.seasons.Length; j++)
                    {
                        if (cropInfo.seasons[j] == SingletonMonoBehaviour<TimeModel>.Instance.mUserData.Season)
                        {
                            isGrowableSeason = true;
                            break;
                        }
                    }
                    // 作物生長
                    if (fieldData.Crop.Status == (int)CropState.NotEnoughTime && isGrowableSeason)
                    {
                        fieldData.Crop.Status = (int)CropState.Growing;
                        EventDispatcher.Broadcast<int, FieldData>("Farm.UpdateFieldStatus", farmData.ID, fieldData);
                        EventDispatcher.Broadcast<int, FieldData>("Farm.UpdateFieldInfo", farmData.ID, fieldData);
                    }
                    if (fieldData.Crop.Status == (int)CropState.Growing && !isGrowableSeason)
                    {
                        fieldData.Crop.Status = (int)CropState.NotEnoughTime;

                        int chrID = fieldData.Crop.ChrID;
                        if (chrID >= 0)
                        {
                            // The entry goes to -1 before TryWork so that the character counts as
                            // idle; if no other field takes them, UnScheduleChr removes the entry.
                            farmData.DispatchedChrMap[chrID] = -1;
                            fieldData.Crop.ChrID = -1;
                            if (!TryWork(farmData, chrID))
                            {
                                UnScheduleChr(farmData.ID, chrID);
                            }
                            EventDispatcher.Broadcast<int>("Character.UpdateDispatch", chrID);
                        }

                        EventDispatcher.Broadcast<int, FieldData>("Farm.UpdateFieldStatus", farmData.ID, fieldData);
                        EventDispatcher.Broadcast<int, FieldData>("Farm.UpdateFieldInfo", farmData.ID, fieldData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 作物生長計算
    /// </summary>
    /// <param name="farmData"></param>
    /// <param name="fieldData"></param>
    private void UpdateCropGrowth(FarmData farmData, FieldData fieldData)
    {
        // 若隨機事件冷卻時間到則檢定隨機事件
        if (fieldData.Crop.NextRandomEventCheckTime <= SingletonMonoBehaviour<TimeModel>.Instance.TotalMinutes)
        {
            // The roll is 0 to 99, and each table weight is subtracted until the roll falls below
            // one: weights 5 and 10 give event 0 on a roll of 3, event 1 on 12 (12 - 5 = 7), and
            // no event index on 50.
            int randomValue = Random.Range(0, 100);
            for (int i = 0; i < mGameData.RandomEventTable.Length; i++)
            {
                if (randomValue < mGameData.RandomEventTable[i].Weight)
                {
                    fieldData.Crop.EventType = i;
                    // Work on the event starts from zero progress in the slot for the current
                    // status.
                    fieldData.Crop.WorkProgress[fieldData.Crop.Status] = 0;
                    EventDispatcher.Broadcast("Farm.UpdateFieldStatus", farmData.ID, fieldData);
                    EventDispatcher.Broadcast("Farm.UpdateFieldInfo", farmData.ID, fieldData);
                    break;
                }
                else
                {
                    randomValue -= mGameData.RandomEventTable[i].Weight;
                }
            }
            // 若事件發生則不設定檢驗時間，因事件結束後會再計算事件檢驗時間
            if (fieldData.Crop.EventType == (int)RandomEvent.None)
            {
                // The interval is scaled by 0.9 to 1.1, rounded up and then increased by one, so
                // an interval of 60 with a factor of 1.0 puts the next check 61 after now.
                int nextCheckTime = Mathf.CeilToInt(mGameData.RandomEventInterval * Random.Range(0.9f, 1.1f));
                fieldData.Crop.NextRandomEventCheckTime = SingletonMonoBehaviour<TimeModel>.Instance.TotalMinutes + nextCheckTime + 1;
            }
        }
        if (fieldData.Crop.EventType == (int)RandomEvent.None)
        {
            // 增加生長進度
            float deltaTime = mElapsedTime * GetGrowSpeed();
            if (SingletonMonoBehaviour<TimeModel>.Instance.mUserData.Weather == (int)WeatherType.Raining)
            {
                deltaTime *= mGameData.RainyGrowFactor;
            }
            fieldData.Crop.GrowedTime += deltaTime;

            EventDispatcher.Broadcast("Farm.UpdateProgress", farmData.ID, fieldData.ID);

            // 成熟
            if (fieldData.Crop.GrowedTime >= mGameData.ProductTable[fieldData.Crop.CropType].GrowTime)
            {
                // A ripe crop stops growing and waits for a worker to harvest it, and a school
                // record announces it.
                fieldData.Crop.Status = (int)CropState.Riped;
                if (fieldData.Crop.EventType != (int)RandomEvent.None)
                {
                    int chrID = fieldData.Crop.ChrID;
                    fieldData.Crop.EventType = (int)RandomEvent.None;
                    if (chrID != -1)
                    {
                        EventDispatcher.Broadcast("Farm.UpdateChrItem", farmData.ID, chrID);
                    }
                }
                EventDispatcher.Broadcast("Farm.UpdateFieldStatus", farmData.ID, fieldData);
                EventDispatcher.Broadcast("Farm.UpdateFieldInfo", farmData.ID, fieldData);
                SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.School, Singleton<LocalizationManager>.Instance.GetText(ConstText.FarmCropRiped), "");
            }
        }
    }

    /// <summary>
    /// Advances the worker clearing a field's event and publishes the fraction done on
    /// WorkData.Progress; at RequiredWorkLoad the event ends, growth can resume and the next event
    /// check is scheduled.
    /// </summary>
    public void UpdateGrowingEvent(FarmData farmData, FieldData fieldData)
    {
        int chrID = fieldData.Crop.ChrID;
        WorkData workData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(fieldData.Crop.ChrID);

        if (workData.Dispatch == DispatchType.Cultivate)
        {
            // Progress grows by the same step time as growth does, in the slot for the crop's
            // current status.
            fieldData.Crop.UpdateWorkProgress(mElapsedTime);
            CropRandomEventInfo randomEventInfo = GetRandomEventInfo(fieldData.Crop.EventType);
            workData.Progress = fieldData.Crop.WorkProgress[fieldData.Crop.Status] / randomEventInfo.RequiredWorkLoad;
            if (fieldData.Crop.WorkProgress[fieldData.Crop.Status] >= randomEventInfo.RequiredWorkLoad)
            {
                // 進入閒置
                farmData.DispatchedChrMap[chrID] = -1;
                // Crop.ChrID still holds this character while TryWork searches, so the search
                // skips this field, whose event isn't cleared yet and would otherwise take the
                // same worker back.
                if (!TryWork(farmData, chrID))
                {
                    UnScheduleChr(farmData.ID, chrID);
                }

                fieldData.Crop.ChrID = -1;
                EventDispatcher.Broadcast("Farm.UpdateChrItem", farmData.ID, chrID);

                fieldData.Crop.WorkProgress[fieldData.Crop.Status] = 0;
                fieldData.Crop.EventType = (int)RandomEvent.None;
                // 事件解除時設定檢驗時間
                int nextCheckTime = Mathf.CeilToInt(mGameData.RandomEventInterval * Random.Range(0.9f, 1.1f));
                fieldData.Crop.NextRandomEventCheckTime = SingletonMonoBehaviour<TimeModel>.Instance.TotalMinutes + nextCheckTime;

                EventDispatcher.Broadcast("Farm.UpdateFieldStatus", farmData.ID, fieldData);
                EventDispatcher.Broadcast("Farm.UpdateFieldInfo", farmData.ID, fieldData);
                EventDispatcher.Broadcast<int>("Character.UpdateDispatch", chrID);
            }
        }
    }

    /// <summary>
    /// 處理非生長中作物(撒種中、收成中)
    /// </summary>
    /// <param name="farmData"></param>
    /// <param name="fieldData"></param>
    public void ProccessNotGrowingCrop(FarmData farmData, FieldData fieldData)
    {
        int chrID = fieldData.Crop.ChrID;
        WorkData workData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chrID);
        // Only a character still on cultivation duty makes progress; the dispatch broadcast at the
        // end runs either way.
        if (workData.Dispatch == DispatchType.Cultivate)
        {
            fieldData.Crop.UpdateWorkProgress(mElapsedTime);

            // 工作完成
            if (fieldData.Crop.WorkProgress[fieldData.Crop.Status] >= mGameData.WorkThreshold[fieldData.Crop.Status])
            {
                // This status's progress is zeroed before the state changes, so the next stage
                // starts fresh.
                fieldData.Crop.WorkProgress[fieldData.Crop.Status] = 0;
                workData.Progress = 0;
                switch ((CropState)fieldData.Crop.Status)
                {
                    // 等待播種=>播種中
                    case CropState.WaitSeeding:
                        {
                            // A seed is used and seeding starts only if one is in stock; otherwise
                            // the status stays the same, but the event, growth and wilt flag are
                            // still reset.
                            CropInfo cropInfo = GetCropInfo(fieldData.Crop.CropType);
                            if (SingletonMonoBehaviour<ItemModel>.Instance.GetInventoryItemAmount(cropInfo.SeedID) > 0)
                            {
                                SingletonMonoBehaviour<ItemModel>.Instance.ConsumeInventoryItemByInfoID(cropInfo.SeedID, 1);
                                fieldData.Crop.Status = (int)CropState.Seeding;
                            }
                            fieldData.Crop.EventType = (int)RandomEvent.None;
                            fieldData.Crop.GrowedTime = 0;
                            fieldData.Crop.Wilt = false;
                        }
                        break;
                    // 播種中=>生長中
                    case CropState.Seeding:
                        {
                            fieldData.Crop.Status = (int)CropState.Growing;
                            CropInfo cropInfo = GetCropInfo(fieldData.Crop.CropType);
                            // Expected yield is fixed at seeding: base Harvest times the
                            // farm_harvest tech value, truncated, so 10 × 1.25 gives 12. The
                            // worker is then released, since a growing crop needs no work until an
                            // event or ripening.
                            fieldData.Crop.Harvest = (int)(cropInfo.Harvest * GetProductAmountRatio());
                            fieldData.Crop.ChrID = -1;
                            fieldData.Crop.GrowedTime = 0;
                            farmData.DispatchedChrMap[chrID] = -1;
                            if (!TryWork(farmData, chrID))
                            {
                                UnScheduleChr(farmData.ID, chrID);
                            }
                        }
                        break;
                    // 收成中=>完成
                    case CropState.Riped:
                        {
                            int level = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID).GetSkillData(SkillType.Farming).Level;
                            // The farming skill level indexes HarvestRatio, and the result is
                            // rounded up: Harvest 12 at ratio 0.8 gives 10 items. A wilted crop
                            // has Harvest 0 and so yields nothing.
                            int harvestAmount = Mathf.CeilToInt(fieldData.Crop.Harvest * mGameData.HarvestRatio[level]);
                            SingletonMonoBehaviour<ItemModel>.Instance.CreateItemInInventory(mGameData.ProductTable[fieldData.Crop.CropType].ItemInfoID, harvestAmount);
                            string itemName = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(mGameData.ProductTable[fieldData.Crop.CropType].ItemInfoID).GetName();
                            SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.School, Singleton<LocalizationManager>.Instance.Format(ConstText.FarmCropHarvest, harvestAmount, itemName), "");

                            fieldData.Crop.ChrID = -1;
                            fieldData.Crop.Status = (int)CropState.WaitSeeding;
                            fieldData.Crop.EventType = (int)RandomEvent.None;
                            farmData.DispatchedChrMap[chrID] = -1;
                            // The field is already WaitSeeding with no worker, so TryWork can give
                            // this same character that field again when a seed is in stock.
                            if (!TryWork(farmData, chrID))
                            {
                                UnScheduleChr(farmData.ID, chrID);
                            }
                        }
                        break;
                    default:
                        fieldData.Crop.ChrID = -1;
                        farmData.DispatchedChrMap[chrID] = -1;
                        if (!TryWork(farmData, chrID))
                        {
                            UnScheduleChr(farmData.ID, chrID);
                        }
                        break;
                }
                EventDispatcher.Broadcast("Farm.UpdateChrItem", farmData.ID, chrID);
                EventDispatcher.Broadcast("Farm.UpdateField", farmData.ID, fieldData);
                EventDispatcher.Broadcast("Farm.UpdateFieldStatus", farmData.ID, fieldData);
                EventDispatcher.Broadcast("Farm.UpdateFieldInfo", farmData.ID, fieldData);
            }
            else
            {
                // Between completions, the worker's progress bar shows what fraction of this
                // status's WorkThreshold is done.
                workData.Progress = fieldData.Crop.WorkProgress[fieldData.Crop.Status] / mGameData.WorkThreshold[fieldData.Crop.Status];
            }
        }

        EventDispatcher.Broadcast<int>("Character.UpdateDispatch", chrID);
    }

    /// <summary>
    /// Returns null when the building has no farm.
    /// </summary>
    public FarmData GetFarmData(int buildingID)
    {
        mUserData.FarmDataMap.TryGetValue(buildingID, out FarmData farmData);
        return farmData;
    }

    public CropRandomEventInfo GetRandomEventInfo(int type)
    {
        return mGameData.RandomEventTable[type];
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    public int ProductType => mGameData.ProductType;

    /// <summary>
    /// Hides ModelBase.Init with new, registers with BuildingModel under key 0, and subscribes to
    /// the update, day, save, load and research events.
    /// </summary>
    public new void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Farm";

        SingletonMonoBehaviour<BuildingModel>.Instance.AddModel(0, SingletonMonoBehaviour<FarmModel>.Instance);

        EventDispatcher.AddListener<int>("SaveGame", Save);

        EventDispatcher.AddListener("GameUpdate", GameUpdate);

        EventDispatcher.AddListener("LoadGameData", LoadGameData);

        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);

        EventDispatcher.AddListener<string>("Tech.OnResearchFinish", OnResearchFinish);

        EventDispatcher.AddListener("Time.OnDayChanged", OnDayChanged);
    }

    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<FarmGameData>(mName, DataType.Game, -1);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    /// <summary>
    /// Starts with an empty farm map when no save exists; the UI counters stay at zero until the
    /// next step recounts them.
    /// </summary>
    public void LoadUserData(int index)
    {
        mUserData = Singleton<DataManager>.Instance.Load<FarmUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            mUserData = new FarmUserData
            {
                FarmDataMap = new Dictionary<int, FarmData>()
            };
        }
        PendingCount = 0;
        StopGrowingCount = 0;
    }

    /// <summary>
    /// 安排人員至農田
    /// </summary>
    /// <param name="buildingID"></param>
    /// <param name="chrID"></param>
    /// <param name="fieldIdx"></param>
    public bool ScheduleChr(int buildingID, int chrID, int fieldIdx = -1)
    {
        bool scheduleSuccess = false;
        FarmData farmData = GetFarmData(buildingID);
        if (farmData != null)
        {
            Character chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID);
            // A character who can't do cultivation work gets a system record; a failed field
            // assignment returns false without one.
            if (chr.CanWork((int)DispatchType.Cultivate))
            {
                // 指定欄位
                if (fieldIdx != -1)
                {
                    // An explicit index must be in range and point at a field with a crop, since
                    // TryWorkField reads the crop directly.
                    if (TryWorkField(farmData, chrID, fieldIdx))
                    {
                        SingletonMonoBehaviour<CharacterModel>.Instance.ScheduleChr(chrID, (int)DispatchType.Cultivate, buildingID);
                        EventDispatcher.Broadcast("Farm.UpdateChrItem", farmData.ID, chrID);
                        scheduleSuccess = true;
                    }
                }
                // 自動分配
                else
                {
                    if (TryWork(farmData, chrID))
                    {
                        SingletonMonoBehaviour<CharacterModel>.Instance.ScheduleChr(chrID, (int)DispatchType.Cultivate, buildingID);
                        EventDispatcher.Broadcast("Farm.UpdateChrItem", farmData.ID, chrID);
                        scheduleSuccess = true;
                    }
                }
            }
            else
            {
                string log = Singleton<LocalizationManager>.Instance.Format(ConstText.NoMatchedSkill, chr.GetName());
                SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.System, log, "");
            }
        }
        return scheduleSuccess;
    }

    /// <summary>
    /// Read-only form of TryWork's search: returns the first field index a new worker could take,
    /// by the same rules as TryWorkField, or -1 when there is none.
    /// </summary>
    public int CanWork(FarmData farmData)
    {
        for (int i = 0; i < farmData.FieldDataList.Count; i++)
        {
            FieldData fieldData = farmData.FieldDataList[i];
            if (fieldData.Crop != null && fieldData.Crop.ChrID == -1)
            {
                if (fieldData.Crop.Status == (int)CropState.WaitSeeding)
                {
                    CropInfo cropInfo = GetCropInfo(fieldData.Crop.CropType);
                    if (SingletonMonoBehaviour<ItemModel>.Instance.GetInventoryItemAmount(cropInfo.SeedID) > 0)
                    {
                        return i;
                    }
                }
                else if (fieldData.Crop.Status == (int)CropState.Seeding)
                {
                    return i;
                }
                else if (fieldData.Crop.Status == (int)CropState.Growing && fieldData.Crop.EventType != (int)RandomEvent.None)
                {
                    return i;
                }
                else if (fieldData.Crop.Status == (int)CropState.Riped)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// 嘗試是否有工作
    /// </summary>
    /// <param name="chrID"></param>
    public bool TryWork(FarmData farmData, int chrID)
    {
        // Gives the character the first free field, in list order, that TryWorkField accepts;
        // fields without a crop or with a worker are skipped.
        bool newWorkReceived = false;
        for (int i = 0; i < farmData.FieldDataList.Count; i++)
        {
            FieldData fieldData = farmData.FieldDataList[i];
            if (fieldData.Crop != null && fieldData.Crop.ChrID == -1)
            {
                newWorkReceived = TryWorkField(farmData, chrID, i);
                if (newWorkReceived) break;
            }
        }
        return newWorkReceived;
    }

    /// <summary>
    /// Assigns the character to one field if its state needs work and records the field index in
    /// DispatchedChrMap. A waiting field uses up one seed at once and moves to Seeding; a growing
    /// field with no event, a paused field, or a waiting field with no seed in stock is refused.
    /// </summary>
    public bool TryWorkField(FarmData farmData, int chrID, int fieldIdx)
    {
        FieldData fieldData = farmData.FieldDataList[fieldIdx];
        // 等待播種
        if (fieldData.Crop.Status == (int)CropState.WaitSeeding)
        {
            CropInfo cropInfo = GetCropInfo(fieldData.Crop.CropType);
            if (SingletonMonoBehaviour<ItemModel>.Instance.GetInventoryItemAmount(cropInfo.SeedID) > 0)
            {
                fieldData.Crop.Status = (int)CropState.Seeding;
                fieldData.Crop.ChrID = chrID;
                farmData.DispatchedChrMap[chrID] = fieldIdx;
                SingletonMonoBehaviour<ItemModel>.Instance.ConsumeInventoryItemByInfoID(cropInfo.SeedID, 1);
                EventDispatcher.Broadcast("Farm.UpdateChrList", farmData.ID);
                EventDispatcher.Broadcast("Farm.UpdateFieldStatus", farmData.ID, fieldData);
                EventDispatcher.Broadcast("Farm.UpdateFieldInfo", farmData.ID, fieldData);
                EventDispatcher.Broadcast("Character.UpdateDispatch", chrID);
                return true;
            }
        }
        else if ((fieldData.Crop.Status == (int)CropState.Growing && fieldData.Crop.EventType != (int)RandomEvent.None) ||
            fieldData.Crop.Status == (int)CropState.Seeding ||
            fieldData.Crop.Status == (int)CropState.Riped)
        {
            fieldData.Crop.ChrID = chrID;
            farmData.DispatchedChrMap[chrID] = fieldIdx;
            EventDispatcher.Broadcast("Farm.UpdateChrList", farmData.ID);
            EventDispatcher.Broadcast("Farm.UpdateFieldStatus", farmData.ID, fieldData);
            EventDispatcher.Broadcast("Farm.UpdateFieldInfo", farmData.ID, fieldData);
            EventDispatcher.Broadcast("Character.UpdateDispatch", chrID);
            return true;
        }
        return false;
    }

    public void UnScheduleChr(int buildingID, int chrID)
    {
        FarmData farmData = GetFarmData(buildingID);
        if (farmData != null)
        {
            // An entry of -1 means the character is idle, so no field is freed; a character
            // missing from the map is still unscheduled in CharacterModel.
            if (farmData.DispatchedChrMap.TryGetValue(chrID, out int cropIDx))
            {
                if (cropIDx != -1)
                {
                    farmData.FieldDataList[cropIDx].Crop.ChrID = -1;
                    EventDispatcher.Broadcast("Farm.UpdateFieldStatus", buildingID, farmData.FieldDataList[cropIDx]);
                    EventDispatcher.Broadcast("Farm.UpdateFieldInfo", buildingID, farmData.FieldDataList[cropIDx]);
                }
                farmData.DispatchedChrMap.Remove(chrID);
            }
            SingletonMonoBehaviour<CharacterModel>.Instance.UnScheduleChr(chrID);
            EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
            EventDispatcher.Broadcast("Farm.UpdateChrList", buildingID);
        }
    }

    /// <summary>
    /// Expects the character to be in DispatchedChrMap, whose indexer throws KeyNotFoundException
    /// otherwise; the rest matches UnScheduleChr.
    /// </summary>
    void IBuildingModel.OnDiscipleQuitSchool(int buildingID, int chrID)
    {
        FarmData farmData = GetFarmData(buildingID);
        if (farmData != null)
        {
            int fieldIdx = farmData.DispatchedChrMap[chrID];
            if (fieldIdx != -1)
            {
                farmData.FieldDataList[fieldIdx].Crop.ChrID = -1;
                EventDispatcher.Broadcast("Farm.UpdateFieldStatus", buildingID, farmData.FieldDataList[fieldIdx]);
                EventDispatcher.Broadcast("Farm.UpdateFieldInfo", buildingID, farmData.FieldDataList[fieldIdx]);
            }
            farmData.DispatchedChrMap.Remove(chrID);
            SingletonMonoBehaviour<CharacterModel>.Instance.UnScheduleChr(chrID);
            EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
            EventDispatcher.Broadcast("Farm.UpdateChrList", buildingID);
        }
    }

    public string GetBuildingName()
    {
        return SingletonMonoBehaviour<BuildingModel>.Instance.GetBuildingName(mGameData.ID);
    }

    /// <summary>
    /// Creates a farm with farm_capacity empty fields, each ID equal to its index; adding the first
    /// farm also sets the first locust plague time, the same way GameUpdate reschedules it.
    /// </summary>
    void IBuildingModel.AddBuilding(int buildingID)
    {
        FarmData farmData = new FarmData
        {
            ID = buildingID,
            DispatchedChrMap = new Dictionary<int, int>(),
            FieldDataList = new List<FieldData>()
        };
        int total = (int)(SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("farm_capacity"));
        for (int i = 0; i < total; i++)
        {
            FieldData fieldData = new FieldData
            {
                ID = i
            };
            farmData.FieldDataList.Add(fieldData);
        }
        mUserData.FarmDataMap[buildingID] = farmData;
        if (mUserData.FarmDataMap.Count == 1)
        {
            mUserData.NextLocustPlagueTime = (Mathf.CeilToInt(mGameData.LocustPlagueInterval * Random.Range(0.9f, 1.1f)) + SingletonMonoBehaviour<TimeModel>.Instance.TotalMinutes);
        }
    }

    public CropInfo GetCropInfo(int cropType)
    {
        return mGameData.ProductTable[cropType];
    }

    /// <summary>
    /// StopWork unschedules workers through CharacterModel directly, so no field broadcasts go out;
    /// crops are cleared, and only the building item is refreshed.
    /// </summary>
    public void OnBuildingDestroyed(int buildingID)
    {
        GetFarmData(buildingID).StopWork();
        EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
    }

    /// <summary>
    /// Describes a cultivating worker's task from the state of their field, uses patrol text when
    /// they have no field, and otherwise falls back to the name of the dispatch type.
    /// </summary>
    public string GetDispatchName(int buildingID, int chrID)
    {
        string chrAction;
        WorkData workData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chrID);
        FarmData farmData = GetFarmData(buildingID);
        if (workData.Dispatch == DispatchType.Cultivate)
        {
            if (farmData.DispatchedChrMap.TryGetValue(chrID, out int fieldIdx) && fieldIdx >= 0)
            {
                CropData crop = farmData.FieldDataList[fieldIdx].Crop;
                CropInfo cropInfo = GetCropInfo(crop.CropType);
                string itemName = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(cropInfo.ItemInfoID).GetName();
                switch ((CropState)crop.Status)
                {
                    case CropState.WaitSeeding:
                        chrAction = Singleton<LocalizationManager>.Instance.Format(ConstText.FarmStatusWaitSeeding, itemName);
                        break;
                    case CropState.Seeding:
                        chrAction = Singleton<LocalizationManager>.Instance.Format(ConstText.FarmStatusSeeding, itemName);
                        break;
                    case CropState.Growing:
                        // Workers are sent to growing fields for their events, so the event entry
                        // supplies the action name.
                        CropRandomEventInfo eventInfo = GetRandomEventInfo(crop.EventType);
                        chrAction = Singleton<LocalizationManager>.Instance.Format(eventInfo.ProcessNameID, itemName);
                        break;
                    case CropState.Riped:
                        chrAction = Singleton<LocalizationManager>.Instance.Format(ConstText.FarmStatusHarvest, itemName);
                        break;
                    default:
                        chrAction = chrAction = Singleton<LocalizationManager>.Instance.GetText(ConstText.FarmStatusPatrol);
                        break;
                }
            }
            else
            {
                chrAction = Singleton<LocalizationManager>.Instance.GetText(ConstText.FarmStatusPatrol);
            }
        }
        else
        {
            chrAction = SingletonMonoBehaviour<CharacterModel>.Instance.GetDispatchNameByType((int)workData.Dispatch);
        }
        return chrAction;
    }

    /// <summary>
    /// Grows every farm's field list to the new farm_capacity; a new field takes the current count
    /// as its ID so that IDs stay equal to indexes, and a capacity at or below the count adds
    /// nothing. With capacity 6 and 4 fields, fields 4 and 5 are added.
    /// </summary>
    private void OnResearchFinish(string researchID)
    {
        if (mGameData.FieldCountResearchIDList.Contains(researchID))
        {
            int newCapacity = (int)(SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("farm_capacity"));
            foreach (KeyValuePair<int, FarmData> farmDataKV in mUserData.FarmDataMap)
            {
                FarmData farmData = farmDataKV.Value;
                int newFieldCount = newCapacity - farmData.FieldDataList.Count;
                for (int i = 0; i < newFieldCount; i++)
                {
                    FieldData fieldData = new FieldData
                    {
                        ID = farmData.FieldDataList.Count
                    };
                    farmData.FieldDataList.Add(fieldData);
                }
                EventDispatcher.Broadcast("Farm.UpdateFieldList", farmData.ID);
            }
        }
    }

    public float GetGrowSpeed()
    {
        return SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("farm_growspeed");
    }

    public float GetProductAmountRatio()
    {
        return SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("farm_harvest");
    }

    /// <summary>
    /// Across all farms, clears every crop that isn't being seeded, frees its worker to find other
    /// work or be unscheduled, and shows a prompt saying whether anything was hit.
    /// </summary>
    public void LocustPlague()
    {
        bool hasCurserEffect = false;
        foreach (KeyValuePair<int, FarmData> farmDataKV in mUserData.FarmDataMap)
        {
            FarmData farmData = farmDataKV.Value;
            for (int i = 0; i < farmData.FieldDataList.Count; i++)
            {
                FieldData fieldData = farmData.FieldDataList[i];
                if (fieldData.Crop != null && fieldData.Crop.Status != (int)CropState.Seeding)
                {
                    hasCurserEffect = true;
                    int chrID = fieldData.Crop.ChrID;
                    // The crop is cleared before TryWork runs, so the emptied field can't be
                    // handed back to the same worker.
                    fieldData.Crop = null;
                    EventDispatcher.Broadcast("Farm.UpdateFieldStatus", farmData.ID, fieldData);
                    if (chrID >= 0)
                    {
                        farmData.DispatchedChrMap[chrID] = -1;
                        if (!TryWork(farmData, chrID))
                        {
                            UnScheduleChr(farmData.ID, chrID);
                        }
                    }
                }
            }
        }
        if (hasCurserEffect)
        {
            string message = Singleton<LocalizationManager>.Instance.GetText(ConstText.FarmLocustPlagueEffect);
            EventDispatcher.Broadcast<string, string, System.Action, bool>("Prompt.ShowPrompt", null, message, null, false);
        }
        else
        {
            string message = Singleton<LocalizationManager>.Instance.GetText(ConstText.FarmLocustPlagueNoEffect);
            EventDispatcher.Broadcast<string, string, System.Action, bool>("Prompt.ShowPrompt", null, message, null, false);
        }
    }

    /// <summary>
    /// 作物枯萎
    /// </summary>
    /// <param name="buildingID"></param>
    /// <param name="fieldID"></param>
    public void WiltCrop(int buildingID, int fieldID)
    {
        FarmData farmData = GetFarmData(buildingID);
        if (farmData.FieldDataList.Count > fieldID)
        {
            FieldData fieldData = farmData.FieldDataList[fieldID];
            if (fieldData.Crop != null)
            {
                fieldData.Crop.Wilt = true;
                // With Harvest zeroed, a later harvest gives ceil(0 × ratio) = 0 items.
                fieldData.Crop.Harvest = 0;
                EventDispatcher.Broadcast("Farm.UpdateFieldStatus", farmData.ID, fieldData);
            }
        }
    }

    /// <summary>
    /// The map entry is removed before UnScheduleChr, so that call finds no field to free and only
    /// unschedules the character and refreshes the building; the crop is then cleared.
    /// </summary>
    public void RemoveCrop(int buildingID, int fieldID)
    {
        FarmData farmData = GetFarmData(buildingID);
        if (farmData != null && farmData.FieldDataList.Count > fieldID)
        {
            FieldData fieldData = farmData.FieldDataList[fieldID];
            if (fieldData.Crop != null)
            {
                int chrID = fieldData.Crop.ChrID;
                if (chrID != -1)
                {
                    farmData.DispatchedChrMap.Remove(chrID);
                    UnScheduleChr(farmData.ID, chrID);
                }
                fieldData.Crop = null;
            }
        }
    }

    /// <summary>
    /// 取得農田內工作人數
    /// </summary>
    public int GetWorkerCount()
    {
        // Counts every DispatchedChrMap entry across all farms, including idle entries marked -1.
        int count = 0;
        foreach (FarmData farmData in mUserData.FarmDataMap.Values)
        {
            count += farmData.DispatchedChrMap.Count;
        }
        return count;
    }

    /// <summary>
    /// 存檔
    /// </summary>
    public void SaveInfo()
    {
        // Writes the game data, not the user data, to slot -1, the slot LoadGameData reads from.
        Singleton<DataManager>.Instance.Save<FarmGameData>(mName, mGameData, DataType.Game, -1);
    }

    int IBuildingModel.GetChrCount(int buildingID)
    {
        // Includes characters whose entry is -1.
        return GetFarmData(buildingID).DispatchedChrMap.Count;
    }

    bool IBuildingModel.IsWorking(int buildingID)
    {
        // A farm counts as working while any field holds a crop, whether or not anyone is
        // dispatched to it.
        FarmData farmData = GetFarmData(buildingID);
        bool working = false;
        foreach (FieldData fieldData in farmData.FieldDataList)
        {
            if (fieldData.Crop != null)
            {
                working = true;
                break;
            }
        }
        return working;
    }
}
