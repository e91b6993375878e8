/*
 * Runs forest exploration. Static area and object definitions are loaded from game data into two
 * dictionaries keyed by ID. Per-save progress (area unlocks, workers, prepared food) lives in
 * mUserData. LoadUserData reads mGameData and the area dictionary, so game data must load first.
 * Players stock food into a prepare list, ScheduleChr hands that list to a newly scheduled
 * character, and GameUpdate moves each worker through heading out, searching and working on a
 * weighted-random object, filling a backpack. The editor methods create, rename, save and delete
 * definitions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ForestModel : ModelBase<ForestModel>, IBuildingModel
{
    /// <summary>
    /// Set in Init; used here only to report a failed game-data load.
    /// </summary>
    private ILogService mLogService;

    /// <summary>
    /// Paths are relative to DataManager's game data; each area or object sits in its own folder
    /// named by its ID, holding a file of the same name.
    /// </summary>
    private static class Consts
    {
        public const string ForestPath = "Forest/Forest";
        public const string ForestAreaInfoDir = "Forest/ForestAreaInfo/";
        public const string ForestObjectInfoDir = "Forest/ForestObjectInfo/";
    }

    /// <summary>
    /// Must run before any subscribed event fires, since the handlers use mLogService and mName.
    /// mName is also the user-data save key used by Save and LoadUserData.
    /// </summary>
    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Forest";
        SingletonMonoBehaviour<BuildingModel>.Instance.AddModel(15, SingletonMonoBehaviour<ForestModel>.Instance);
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener("GameUpdate", GameUpdate);
    }

    #region Data

    /// <summary>
    /// Per-save state: area progress, active workers, the shared prepare-food list and the building
    /// ID; replaced on each LoadUserData.
    /// </summary>
    public ForestUserData mUserData;

    /// <summary>
    /// Global tuning read from ForestPath: phase thresholds, initially unlocked areas and text-ID
    /// maps for work types and statuses.
    /// </summary>
    public ForestGameData mGameData;

    /// <summary>
    /// A null result is only logged and loading goes on. Object definitions load before area
    /// definitions, and both fill the caches that later lookups check first.
    /// </summary>
    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<ForestGameData>(Consts.ForestPath, DataType.Game, -1);
        if (mGameData == null)
        {
            mLogService.LogError($"{mName}Model 游戏数据加载失败");
        }
        LoadAllForestObjectInfos();
        LoadAllForestAreaInfos();
    }

    /// <summary>
    /// With no save in the slot, defaults are built: empty maps, auto scheduling off, the first
    /// initial area as auto target and the food amount from the technology capacity. Every known
    /// area definition then gets an entry, so GetAreaData finds one, and the initial areas are
    /// unlocked on every load, new save or not.
    /// </summary>
    public void LoadUserData(int index)
    {
        mUserData = Singleton<DataManager>.Instance.Load<ForestUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            mUserData = new ForestUserData
            {
                AreaDataMap = new Dictionary<string, ForestAreaData>(),
                WorkDataMap = new Dictionary<int, ForestWorkData>(),
                mPrepareFoodList = new List<int>(),
                AutoSchedule = false,
                AutoAreaID = mGameData.InitUnlockAreaList[0],
                AutoFoodAmount = (int)SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("forest_food_capacity")
            };
        }

        // Existing entries are kept; only missing IDs are added, with just the ID set.
        foreach (var item in mForestAreaInfoMap)
        {
            if (!mUserData.AreaDataMap.ContainsKey(item.Key))
            {
                mUserData.AreaDataMap[item.Key] = new ForestAreaData
                {
                    ID = item.Key,
                };
            }
        }
        foreach (var unlockAreaID in mGameData.InitUnlockAreaList)
        {
            UnlockArea(unlockAreaID);
        }
    }

    /// <summary>
    /// Writes only the user data, under mName for the given slot; definitions are written
    /// separately by SaveByEditor.
    /// </summary>
    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// Writes the global game data, then each cached area and object definition into its own
    /// folder; only definitions present in the dictionaries are written.
    /// </summary>
    public void SaveByEditor()
    {
        Singleton<DataManager>.Instance.Save(Consts.ForestPath, mGameData, DataType.Game, -1);
        foreach (var infoID in mForestAreaInfoMap.Values)
        {
            SaveForestAreaInfo(infoID.ID);
        }
        foreach (var infoID in mForestObjectInfoMap.Values)
        {
            SaveForestObjectInfo(infoID.ID);
        }
    }

    /// <summary>
    /// Returns null when the area has no entry; LoadUserData adds one per loaded area definition
    /// and UnlockArea adds one on demand.
    /// </summary>
    public ForestAreaData GetAreaData(string areaID)
    {
        ForestAreaData forestAreaData;
        mUserData.AreaDataMap.TryGetValue(areaID, out forestAreaData);
        return forestAreaData;
    }
    /// <summary>
    /// Hands out the live dictionary, so changes made by callers go into the next save.
    /// </summary>
    public Dictionary<string, ForestAreaData> GetAllAreaDataMap()
    {
        return mUserData.AreaDataMap;
    }

    /// <summary>
    /// Cache-first lookup: a miss falls through to a disk load that caches the result, so null
    /// means no definition could be loaded for that ID.
    /// </summary>
    public ForestAreaInfo GetForestAreaInfo(string forestAreaInfoID)
    {
        if (!mForestAreaInfoMap.TryGetValue(forestAreaInfoID, out var forestAreaInfo))
        {
            forestAreaInfo = LoadForestAreaInfo(forestAreaInfoID);
        }
        return forestAreaInfo;
    }
    /// <summary>
    /// Reads ForestAreaInfoDir/ID/ID, e.g. "ForestArea0" reads
    /// "Forest/ForestAreaInfo/ForestArea0/ForestArea0", attaches its localized text and caches it.
    /// Dictionary.Add throws on an existing key, so call this only for IDs not yet cached;
    /// GetForestAreaInfo checks that first.
    /// </summary>
    public ForestAreaInfo LoadForestAreaInfo(string forestAreaInfoID)
    {
        ForestAreaInfo forestAreaInfo = Singleton<DataManager>.Instance.Load<ForestAreaInfo>(Consts.ForestAreaInfoDir + forestAreaInfoID + "/" + forestAreaInfoID, DataType.Game, -1);
        if (forestAreaInfo != null)
        {
            LanguageData language = Singleton<LocalizationManager>.Instance.GetLanguageData(LocalizationType.ForestArea, forestAreaInfoID);
            forestAreaInfo.SetLanguageData(language);
            mForestAreaInfoMap.Add(forestAreaInfoID, forestAreaInfo);
        }
        return forestAreaInfo;
    }

    /// <summary>
    /// Drops the cached definition and deletes its whole folder in game data.
    /// </summary>
    public void RemoveForestAreaInfo(string forestAreaInfoID)
    {
        mForestAreaInfoMap.Remove(forestAreaInfoID);
        Singleton<DataManager>.Instance.DeleteDir(Consts.ForestAreaInfoDir + forestAreaInfoID, DataType.Game, -1);
    }

    /// <summary>
    /// Before saving, rebuilds TotalWeight from ObjectMap so GetRandomObject draws over the right
    /// range. For each work-type index i, TotalWeight[i] becomes the sum of that map's weights,
    /// e.g. {a:2, b:3} gives 5. TotalWeight needs at least as many slots as ObjectMap. IDs not in
    /// the cache are ignored.
    /// </summary>
    public void SaveForestAreaInfo(string forestAreaInfoID)
    {
        if (mForestAreaInfoMap.TryGetValue(forestAreaInfoID, out var forestAreaInfo))
        {
            for (int i = 0; i < forestAreaInfo.ObjectMap.Count; i++)
            {
                forestAreaInfo.TotalWeight[i] = 0;
                foreach (var pair in forestAreaInfo.ObjectMap[i])
                {
                    forestAreaInfo.TotalWeight[i] += pair.Value;
                }
            }
            Singleton<DataManager>.Instance.Save(Consts.ForestAreaInfoDir + forestAreaInfoID + "/" + forestAreaInfoID, forestAreaInfo, DataType.Game, -1);
            Singleton<LocalizationManager>.Instance.SaveLanguageData(LocalizationType.ForestArea, forestAreaInfoID, forestAreaInfo.GetLanguageData());
        }
    }

    /// <summary>
    /// Treats every folder name under ForestAreaInfoDir as an area ID. Running this while those IDs
    /// are already cached would hit the duplicate-key Add. The pooled list goes back to ListPool
    /// afterwards and must not be kept.
    /// </summary>
    public void LoadAllForestAreaInfos()
    {
        var list = ListPool<string>.Get();
        Singleton<DataManager>.Instance.GetAllDirName(ref list, Consts.ForestAreaInfoDir, DataType.Game, -1);
        for (int i = 0; i < list.Count; i++)
        {
            var forestActID = list[i];
            LoadForestAreaInfo(forestActID);
        }
        ListPool<string>.Recycle(list);
    }

    /// <summary>
    /// Same cache-then-load pattern as GetForestAreaInfo, for object definitions.
    /// </summary>
    public ForestObjectInfo GetForestObjectInfo(string forestObjInfoID)
    {
        if (!mForestObjectInfoMap.TryGetValue(forestObjInfoID, out var forestObjectInfo))
        {
            forestObjectInfo = LoadForestObjectInfo(forestObjInfoID);
        }
        return forestObjectInfo;
    }
    /// <summary>
    /// Path and caching follow LoadForestAreaInfo, using ForestObjectInfoDir and the object
    /// localization type; the same duplicate-key rule applies.
    /// </summary>
    public ForestObjectInfo LoadForestObjectInfo(string forestObjInfoID)
    {
        ForestObjectInfo forestObjectInfo = Singleton<DataManager>.Instance.Load<ForestObjectInfo>(Consts.ForestObjectInfoDir + forestObjInfoID + "/" + forestObjInfoID, DataType.Game, -1);
        if (forestObjectInfo != null)
        {
            LanguageData language = Singleton<LocalizationManager>.Instance.GetLanguageData(LocalizationType.ForestObject, forestObjInfoID);
            forestObjectInfo.SetLanguageData(language);
            mForestObjectInfoMap.Add(forestObjInfoID, forestObjectInfo);
        }
        return forestObjectInfo;
    }

    /// <summary>
    /// Mirrors RemoveForestAreaInfo for object definitions.
    /// </summary>
    public void RemoveForestObjectInfo(string forestObjectInfoID)
    {
        mForestObjectInfoMap.Remove(forestObjectInfoID);
        Singleton<DataManager>.Instance.DeleteDir(Consts.ForestObjectInfoDir + forestObjectInfoID, DataType.Game, -1);
    }

    /// <summary>
    /// Objects have no derived totals to rebuild; the definition and its text are written as they
    /// are.
    /// </summary>
    public void SaveForestObjectInfo(string forestObjectInfoID)
    {
        if (mForestObjectInfoMap.TryGetValue(forestObjectInfoID, out var forestObjectInfo))
        {
            Singleton<DataManager>.Instance.Save(Consts.ForestObjectInfoDir + forestObjectInfoID + "/" + forestObjectInfoID, forestObjectInfo, DataType.Game, -1);
            Singleton<LocalizationManager>.Instance.SaveLanguageData(LocalizationType.ForestObject, forestObjectInfoID, forestObjectInfo.GetLanguageData());
        }
    }

    /// <summary>
    /// Folder names under ForestObjectInfoDir are taken as object IDs, as in
    /// LoadAllForestAreaInfos.
    /// </summary>
    public void LoadAllForestObjectInfos()
    {
        var list = ListPool<string>.Get();
        Singleton<DataManager>.Instance.GetAllDirName(ref list, Consts.ForestObjectInfoDir, DataType.Game, -1);
        for (int i = 0; i < list.Count; i++)
        {
            var forestObjName = list[i];
            LoadForestObjectInfo(forestObjName);
        }
        ListPool<string>.Recycle(list);
    }
    /// <summary>
    /// Both getters return the live caches; the editor methods add, rename and remove through these
    /// same dictionaries.
    /// </summary>
    public Dictionary<string, ForestAreaInfo> GetAllForestAreaInfoMap()
    {
        return mForestAreaInfoMap;
    }
    public Dictionary<string, ForestObjectInfo> GetAllForestObjectInfoMap()
    {
        return mForestObjectInfoMap;
    }

    /// <summary>
    /// Keyed by character ID; null means the character is not currently in the forest.
    /// </summary>
    public ForestWorkData GetWorkData(int chrID)
    {
        ForestWorkData workData;
        mUserData.WorkDataMap.TryGetValue(chrID, out workData);
        return workData;
    }
    public Dictionary<int, ForestWorkData> GetAllWorkDataMap()
    {
        return mUserData.WorkDataMap;
    }

    #endregion
    /// <summary>
    /// Each tick advances every worker whose school dispatch is Explore; others stay unchanged.
    /// Progress grows by game delta time times the character's explore speed, and the school
    /// WorkData gets the fraction done. Status 0 counts toward HeadProgress, status 1 toward
    /// SearchProgress, any other toward the chosen object's Progress. Full-backpack characters are
    /// unscheduled after the loop, since UnScheduleChr removes from WorkDataMap and a Dictionary
    /// cannot change while enumerated.
    /// </summary>
    private void GameUpdate()
    {
        // The list is kept between ticks, so it is cleared first to avoid unscheduling last tick's
        // characters again.
        mNeedRemoveChrList.Clear();
        foreach (var pair in mUserData.WorkDataMap)
        {
            ForestWorkData forestWorkData = pair.Value;
            Character chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(forestWorkData.ChrID);
            WorkData valueWorkData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chr.ID);
            if (valueWorkData.Dispatch == DispatchType.Explore)
            {
                if (forestWorkData.WorkStatus == 1)
                {
                    // Example: delta 0.5 at speed 2 adds 1; with SearchProgress 10, ten such ticks
                    // finish a search and the shown fraction reaches 1.
                    forestWorkData.Progress += SingletonMonoBehaviour<TimeModel>.Instance.DeltaGameTime * chr.GetWorkSpeed(DispatchType.Explore);
                    valueWorkData.Progress = forestWorkData.Progress / mGameData.SearchProgress;
                    if (forestWorkData.Progress >= mGameData.SearchProgress)
                    {
                        chr.UpdateSkillExp(SkillType.Explore, 1f, 0.3f);
                        // A finished search takes one scheduled work type through GetRandomValue,
                        // then a weighted object of that type in the area. If no object comes
                        // back, status stays 1 and the worker searches again.
                        int workIndex = forestWorkData.ScheduledWorkList.GetRandomValue();
                        string objectID = GetRandomObject(forestWorkData.AreaID, workIndex);
                        forestWorkData.WorkStatus = objectID != null ? 2 : 1;
                        forestWorkData.FrostObjectID = objectID;
                        EventDispatcher.Broadcast("Forest.UpdateWorkerInfo", chr.ID);
                        EventDispatcher.Broadcast("Character.UpdateDispatch", chr.ID);
                        // Progress restarts at zero for whichever phase comes next.
                        forestWorkData.Progress = 0;

                        EventDispatcher.Broadcast("Character.UpdateDispatch", chr.ID);

                        ForestAreaData forestAreaData = GetAreaData(forestWorkData.AreaID);
                        // Every finished search counts toward the area, whether or not an object
                        // was found.
                        forestAreaData.ExploreProgress++;
                        ForestAreaInfo areaInfo = GetForestAreaInfo(forestWorkData.AreaID);
                        // Once the count reaches the area's threshold, each area naming this one
                        // as DependencyArea is unlocked. This repeats on later searches, which
                        // UnlockArea tolerates since it only sets the flag and rebroadcasts.
                        if (forestAreaData.ExploreProgress >= areaInfo.ExploreProgress)
                        {
                            foreach (var info in mForestAreaInfoMap)
                            {
                                if (info.Value.DependencyArea == areaInfo.ID)
                                {
                                    UnlockArea(info.Value.ID);
                                }
                            }
                        }
                    }
                }
                else if (forestWorkData.WorkStatus == 0)
                {
                    float speed = chr.GetWorkSpeed(DispatchType.Explore);
                    forestWorkData.Progress += SingletonMonoBehaviour<TimeModel>.Instance.DeltaGameTime * speed;
                    valueWorkData.Progress = forestWorkData.Progress / mGameData.HeadProgress;
                    // Reaching HeadProgress ends travel: at most one unit of packed food is eaten,
                    // each of its AddProperties applied once, and the worker moves on to searching
                    // even with no food left.
                    if (forestWorkData.Progress >= mGameData.HeadProgress)
                    {
                        // A meal from the food packed for the way, if any is left.
                        ItemData food = SelectFood(chr.ID);
                        if (food != null)
                        {
                            ItemInfo foodInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(food.InfoID);
                            if (foodInfo.AddProperties != null)
                            {
                                foreach (var addProperty in foodInfo.AddProperties)
                                {
                                    CharacterStatUtility.Instance.ApplyProperty(chr, addProperty, 1);
                                }
                            }
                            ConsumeFood(chr.ID, food);
                        }
                        forestWorkData.WorkStatus = 1;
                        forestWorkData.Progress = 0;
                        EventDispatcher.Broadcast("Character.UpdateDispatch", chr.ID);
                        EventDispatcher.Broadcast("Forest.UpdateWorkerInfo", chr.ID);
                    }
                }
                else
                {
                    float speed = chr.GetWorkSpeed(DispatchType.Explore);
                    forestWorkData.Progress += SingletonMonoBehaviour<TimeModel>.Instance.DeltaGameTime * speed;
                    ForestObjectInfo forestObjectInfo = GetForestObjectInfo(forestWorkData.FrostObjectID);
                    valueWorkData.Progress = forestWorkData.Progress / forestObjectInfo.Progress;
                    if (forestWorkData.Progress >= forestObjectInfo.Progress)
                    {
                        // Capacity is read from the technology value at each finished object, so
                        // upgrades apply from the next one.
                        int backpackCapacity = GetBackpackCapacity();
                        List<ForestObjectProductInfo> productList = forestObjectInfo.ProductList;
                        bool isBackpackLimit = false;
                        chr.UpdateSkillExp(SkillType.Explore, 1f, 1f);
                        // Each product rolls on its own: Random.Range(0, 100) gives 0 to 99, so
                        // Probability 30 passes on 30 of 100 values. A passing product generates
                        // items Amount times, and every generated item's ID goes into the
                        // backpack.
                        for (int i = 0; i < productList.Count && !isBackpackLimit; i++)
                        {
                            SkillData exploreSkill = chr.GetSkillData(SkillType.Explore);
                            ForestObjectProductInfo productInfo = productList[i];
                            if (UnityEngine.Random.Range(0, 100) < productInfo.Probability)
                            {
                                for (int j = 0; j < productInfo.Amount; j++)
                                {
                                    using (var itemBlock1 = ListPool<ItemData>.Block(out var itemDatalist))
                                    {
                                        SingletonMonoBehaviour<ItemModel>.Instance.GenerateItemDataFromInfo(productInfo.ItemInfoID, itemDatalist);
                                        for (int k = 0; k < itemDatalist.Count && !isBackpackLimit; k++)
                                        {
                                            ItemData itemData = itemDatalist[k];
                                            forestWorkData.Backpack.Add(itemData.ID);
                                            // At capacity, isBackpackLimit stops the item loop,
                                            // the break leaves the amount loop and the outer
                                            // condition ends the product loop, so nothing more is
                                            // generated this round.
                                            if (forestWorkData.Backpack.Count >= backpackCapacity)
                                            {
                                                isBackpackLimit = true;
                                            }
                                        }
                                        if (isBackpackLimit)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // A full backpack ends the trip, and UnScheduleChr later returns backpack
                        // and food to the inventory; otherwise the worker goes back to searching.
                        if (isBackpackLimit)
                        {
                            mNeedRemoveChrList.Add(chr.ID);
                        }
                        else
                        {
                            forestWorkData.WorkStatus = 1;
                            forestWorkData.Progress = 0;
                            EventDispatcher.Broadcast("Character.UpdateDispatch", chr.ID);
                            EventDispatcher.Broadcast("Forest.UpdateWorkerInfo", chr.ID);
                        }
                    }
                }
            }
        }
        // Each collected character is unscheduled, and the broadcast drops its worker entry.
        foreach (var chrID in mNeedRemoveChrList)
        {
            UnScheduleChr(chrID);
            EventDispatcher.Broadcast("Forest.RemoveWorkerInfo", chrID);
        }
    }

    #region Get
    /// <summary>
    /// Returns false without changes when the character already has a forest entry or lacks the
    /// explore skill, which also posts a system record. Otherwise a pooled ForestWorkData starts at
    /// status 0 and takes the whole prepare-food list, so each batch of packed food goes to one
    /// character.
    /// </summary>
    public bool ScheduleChr(int buildingID, int chrID, string areaID, List<int> workTypeList)
    {
        if (!mUserData.WorkDataMap.ContainsKey(chrID))
        {
            Character character = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID);
            if (!character.CanWork((int)DispatchType.Explore))
            {
                string str = Singleton<LocalizationManager>.Instance.Format(ConstText.NoMatchedSkill, character.GetName());
                SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.System, str);
                return false;
            }
            // Lists on a pooled object are appended to rather than replaced, and created only when
            // null; UnScheduleChr clears them before recycling.
            ForestWorkData forestWorkData = GenericPool<ForestWorkData>.Get();
            forestWorkData.ChrID = chrID;
            forestWorkData.WorkStatus = 0;
            forestWorkData.Progress = 0;
            forestWorkData.AreaID = areaID;
            if (forestWorkData.ScheduledWorkList != null)
            {
                forestWorkData.ScheduledWorkList.AddRange(workTypeList);
            }
            else
            {
                forestWorkData.ScheduledWorkList = new List<int>(workTypeList);
            }


            if (forestWorkData.FoodList == null)
            {
                forestWorkData.FoodList = new List<int>();
            }
            if (forestWorkData.Backpack == null)
            {
                forestWorkData.Backpack = new List<int>();
            }
            forestWorkData.FoodList.AddRange(mUserData.mPrepareFoodList);
            // The prepare list is emptied only after its IDs are copied, leaving it ready for the
            // next character.
            mUserData.mPrepareFoodList.Clear();
            mUserData.WorkDataMap.Add(chrID, forestWorkData);
            SingletonMonoBehaviour<CharacterModel>.Instance.ScheduleChr(chrID, (int)DispatchType.Explore, buildingID);
            EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
            EventDispatcher.Broadcast("Forest.AddWorkerInfo", chrID);
            return true;
        }
        return false;
    }


    /// <summary>
    /// Weighted pick: draws r in [0, TotalWeight[workType]) and walks the map, subtracting weights
    /// until r falls under one. Example: {a:3, b:5}, total 8, r = 5: 5 is not under 3, r becomes 2,
    /// 2 is under 5, so b. Returns null when the map is empty or TotalWeight exceeds the weights'
    /// sum. Weight-0 entries are never chosen. workType must index ObjectMap.
    /// </summary>
    public string GetRandomObject(string areaID, int workType)
    {
        ForestAreaInfo forestAreaInfo = GetForestAreaInfo(areaID);
        Dictionary<string, int> dictionary = forestAreaInfo.ObjectMap[workType];
        int random = UnityEngine.Random.Range(0, forestAreaInfo.TotalWeight[workType]);
        foreach (var pair in dictionary)
        {
            if (random < pair.Value)
            {
                return pair.Key;
            }
            random -= pair.Value;
        }
        return null;
    }

    /// <summary>
    /// Creates the area entry if missing, then sets the flag; calling it for an already unlocked
    /// area only repeats the broadcast.
    /// </summary>
    public void UnlockArea(string areaID)
    {
        if (!mUserData.AreaDataMap.TryGetValue(areaID, out var areaData))
        {
            areaData = new ForestAreaData
            {
                ID = areaID,
                ExploreProgress = 0
            };
            mUserData.AreaDataMap.Add(areaID, areaData);
        }
        areaData.Unlock = true;
        EventDispatcher.Broadcast("Forest.UpdateAreaList");
    }

    /// <summary>
    /// Both lookups index game-data maps directly, so an unknown key throws instead of giving a
    /// default.
    /// </summary>
    public int GetWorkTypeNameTextID(int workType)
    {
        return mGameData.WorkTypeNameMap[workType];
    }
    public int GetWorkStatusNameTextID(int workStatus)
    {
        return mGameData.WorkStatusNameMap[workStatus];
    }
    #endregion

    /// <summary>
    /// Capacity counts entries in the prepare list, not units. Each call adds one entry, a copy of
    /// the item holding the requested amount, and consumes that amount from the inventory stack.
    /// When the list is full, returns false and changes nothing.
    /// </summary>
    public bool FoodInventoryToPrepare(ItemData itemData, int amount = 1)
    {
        bool ret = false;
        if (mUserData.mPrepareFoodList.Count < GetFoodCapacity())
        {
            ItemData prepareItemData = SingletonMonoBehaviour<ItemModel>.Instance.GenerateItemDataFromData(itemData);
            prepareItemData.Amount = amount;
            SingletonMonoBehaviour<ItemModel>.Instance.ConsumeInventoryItemByDataID(itemData.ID, amount);
            mUserData.mPrepareFoodList.Add(prepareItemData.ID);
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Drops the entry from the prepare list only when the requested amount covers the whole stack;
    /// the amount is added to the inventory either way. Returns false in every case.
    /// </summary>
    public bool FoodPrepareToInventory(ItemData itemData, int amount = 1)
    {
        if (itemData.Amount <= amount)
        {
            mUserData.mPrepareFoodList.Remove(itemData.ID);
        }
        SingletonMonoBehaviour<ItemModel>.Instance.AddInventoryItem(itemData, amount);
        return false;
    }

    /// <summary>
    /// Both capacities come from technology values, truncated to int.
    /// </summary>
    public int GetFoodCapacity()
    {
        return (int)SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("forest_food_capacity");
    }

    public int GetBackpackCapacity()
    {
        return (int)SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("forest_backpack_capacity");
    }

    /// <summary>
    /// Returns each prepared entry to the inventory at its full amount, then empties the list.
    /// </summary>
    public void CancelPrepare()
    {
        for (int i = 0; i < mUserData.mPrepareFoodList.Count; i++)
        {
            ItemData itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(mUserData.mPrepareFoodList[i]);
            SingletonMonoBehaviour<ItemModel>.Instance.AddInventoryItem(itemData, itemData.Amount);
        }
        mUserData.mPrepareFoodList.Clear();
    }
    /// <summary>
    /// Only one building ID is kept; a later call overwrites it, and UnScheduleChr broadcasts with
    /// this stored ID.
    /// </summary>
    public void AddBuilding(int buildingID)
    {
        mUserData.BuildingID = buildingID;
    }

    public void AddGameBuilding(int buildingID)
    {

    }

    public void OnBuildingDestroyed(int buildingID)
    {

    }
    public List<int> GetChrList(int buildingID)
    {
        return new List<int>();
    }

    /// <summary>
    /// Area definitions by ID, filled by the load methods and the editor and read by gameplay
    /// through GetForestAreaInfo.
    /// </summary>
    public Dictionary<string, ForestAreaInfo> mForestAreaInfoMap = new Dictionary<string, ForestAreaInfo>();

    /// <summary>
    /// Object definitions by ID, filled and read like the area cache.
    /// </summary>
    public Dictionary<string, ForestObjectInfo> mForestObjectInfoMap = new Dictionary<string, ForestObjectInfo>();

    #region IBuildingPageModel
    /// <summary>
    /// Scratch list reused by GameUpdate for characters to unschedule after its dictionary loop.
    /// </summary>
    private List<int> mNeedRemoveChrList = new List<int>();

    /// <summary>
    /// The building ID is ignored; removal goes by character ID alone.
    /// </summary>
    public void UnScheduleChr(int buildingID, int chrID)
    {
        UnScheduleChr(chrID);
    }

    /// <summary>
    /// When a character leaves the school, backpack and food items are deleted through RemoveItem
    /// rather than returned, but only when status is not 0. The entry is then removed from the map
    /// and the character released.
    /// </summary>
    void IBuildingModel.OnDiscipleQuitSchool(int buildingID, int chrID)
    {
        if (mUserData.WorkDataMap.TryGetValue(chrID, out var workData))
        {
            if (workData.WorkStatus != 0)
            {
                foreach (var itemID in workData.Backpack)
                {
                    SingletonMonoBehaviour<ItemModel>.Instance.RemoveItem(itemID);
                }
                foreach (var itemID in workData.FoodList)
                {
                    SingletonMonoBehaviour<ItemModel>.Instance.RemoveItem(itemID);
                }
            }
            mUserData.WorkDataMap.Remove(chrID);
            SingletonMonoBehaviour<CharacterModel>.Instance.UnScheduleChr(chrID);
            EventDispatcher.Broadcast("Forest.RemoveWorkerInfo", chrID);
            EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
        }
    }
    /// <summary>
    /// Returns every backpack item and remaining food item to the inventory at full amount. It then
    /// clears the lists so ScheduleChr can reuse the pooled object, removes the entry and releases
    /// the character from its dispatch.
    /// </summary>
    public void UnScheduleChr(int chrID)
    {
        if (mUserData.WorkDataMap.TryGetValue(chrID, out var forestWorkData))
        {
            foreach (var itemID in forestWorkData.Backpack)
            {
                ItemData itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(itemID);
                SingletonMonoBehaviour<ItemModel>.Instance.AddInventoryItem(itemData, itemData.Amount);
            }
            forestWorkData.Backpack.Clear();
            foreach (var itemID in forestWorkData.FoodList)
            {
                ItemData itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(itemID);
                SingletonMonoBehaviour<ItemModel>.Instance.AddInventoryItem(itemData, itemData.Amount);
            }
            forestWorkData.FoodList.Clear();
            forestWorkData.ScheduledWorkList.Clear();
            GenericPool<ForestWorkData>.Recycle(forestWorkData);
            mUserData.WorkDataMap.Remove(chrID);
            SingletonMonoBehaviour<CharacterModel>.Instance.UnScheduleChr(chrID);
            EventDispatcher.Broadcast("Building.UpdateBuildingItem", mUserData.BuildingID);
            EventDispatcher.Broadcast("Forest.RemoveWorkerInfo", chrID);
        }
    }

    public int GetForestBuildingID()
    {
        return mUserData.BuildingID;
    }

    /// <summary>
    /// Food is always taken from the first FoodList entry; null when the character has no forest
    /// entry or no food.
    /// </summary>
    public ItemData SelectFood(int chrID)
    {
        ForestWorkData workData = GetWorkData(chrID);
        if (workData != null)
        {
            if (workData.FoodList.Count > 0)
            {
                return SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(workData.FoodList[0]);
            }
        }
        return null;
    }

    /// <summary>
    /// Eats one unit: a stack of 2 becomes 1 and stays listed, while a stack of 1 is removed from
    /// FoodList and deleted from ItemModel.
    /// </summary>
    public void ConsumeFood(int chrID, ItemData itemData)
    {
        ForestWorkData workData = GetWorkData(chrID);
        if (workData != null)
        {
            int amount = itemData.Amount;
            amount--;
            if (amount > 0)
            {
                itemData.Amount = amount;
            }
            else
            {
                workData.FoodList.Remove(itemData.ID);
                SingletonMonoBehaviour<ItemModel>.Instance.RemoveItem(itemData.ID);
            }
            EventDispatcher.Broadcast("Forest.UpdateWorkerInfo", chrID);
        }
    }

    #endregion

    /// <summary>
    /// Returns null for characters not in the forest. Explorers at status 2 get the object's work
    /// text followed by its name, other statuses the localized status name; characters dispatched
    /// elsewhere get the generic dispatch name.
    /// </summary>
    public string GetDispatchName(int buildingID, int chrID)
    {
        string ret;
        WorkData valueWorkData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chrID);
        ForestWorkData workData = GetWorkData(chrID);
        if (workData != null)
        {
            if (valueWorkData.Dispatch == DispatchType.Explore)
            {
                if (workData.WorkStatus == 2)
                {
                    string targetName;
                    ForestObjectInfo objectInfo = GetForestObjectInfo(workData.FrostObjectID);
                    targetName = Singleton<LocalizationManager>.Instance.GetText(objectInfo.WorkNameID);
                    ret = $"{targetName} {objectInfo.GetName()}";
                }
                else
                {
                    int textID = GetWorkStatusNameTextID(workData.WorkStatus);
                    ret = Singleton<LocalizationManager>.Instance.GetText(textID);
                }
            }
            else
            {
                ret = SingletonMonoBehaviour<CharacterModel>.Instance.GetDispatchNameByType((int)valueWorkData.Dispatch);
            }
            return ret;
        }
        return null;
    }

    #region Editor

    /// <summary>
    /// The new area gets three empty weight maps, one per work-type index GetRandomObject can use,
    /// plus placeholder Name and Desc texts built from the ID. It exists only in memory until
    /// SaveForestAreaInfo or SaveByEditor writes it.
    /// </summary>
    public ForestAreaInfo CreateForestAreaInfo()
    {
        // The ID starts from the current count and moves to the next free number when that ID is
        // already taken.
        int index = mForestAreaInfoMap.Count;
        string id = "ForestArea" + index;
        // Example: with ForestArea0, ForestArea1 and ForestArea3 cached, the count 3 gives
        // ForestArea3, which is taken, so ForestArea4 is used.
        while (mForestAreaInfoMap.ContainsKey(id))
        {
            id = "ForestArea" + (++index);
        }
        ForestAreaInfo forestAreaInfo = new ForestAreaInfo
        {
            ID = id,
            ObjectMap = new List<Dictionary<string, int>>(),
        };
        for (int i = 0; i < 3; i++)
        {
            forestAreaInfo.ObjectMap.Add(new Dictionary<string, int>());
        }
        mForestAreaInfoMap.Add(id, forestAreaInfo);

        LanguageData languageData = new LanguageData
        {
            ID = id,
            Map = new Dictionary<string, string>(),
            Type = (int)LocalizationType.ForestArea,
        };
        languageData.SetText("Name", id + "名称");
        languageData.SetText("Desc", id + "描述");
        forestAreaInfo.SetLanguageData(languageData);
        return forestAreaInfo;
    }
    /// <summary>
    /// Uses the same free-ID search as CreateForestAreaInfo with the ForestObject prefix; the
    /// product list starts empty and nothing is written to disk here.
    /// </summary>
    public ForestObjectInfo CreateForestObjectInfo()
    {
        int index = mForestObjectInfoMap.Count;
        string id = "ForestObject" + index;
        while (mForestObjectInfoMap.ContainsKey(id))
        {
            id = "ForestObject" + (++index);
        }
        ForestObjectInfo forestObjectInfo = new ForestObjectInfo
        {
            ID = id,
            ProductList = new List<ForestObjectProductInfo>()
        };
        mForestObjectInfoMap.Add(id, forestObjectInfo);

        LanguageData languageData = new LanguageData
        {
            ID = id,
            Map = new Dictionary<string, string>(),
            Type = (int)LocalizationType.ForestObject,
        };
        languageData.SetText("Name", id + "名称");
        languageData.SetText("Desc", id + "描述");
        forestObjectInfo.SetLanguageData(languageData);
        return forestObjectInfo;
    }

    /// <summary>
    /// Renames only when the source exists (loading it from disk if needed), the IDs differ and the
    /// target is free. The info is added under the new key before RemoveForestAreaInfo drops the
    /// old key and deletes the old folder. It is then saved in a folder under the new ID, with its
    /// text under the new language ID.
    /// </summary>
    public bool SetForestAreaInfoID(string srcID, string targetID)
    {
        bool ret = false;
        ForestAreaInfo forestAreaInfo = GetForestAreaInfo(srcID);
        if (forestAreaInfo != null && !string.Equals(srcID, targetID) && !mForestAreaInfoMap.ContainsKey(targetID))
        {
            forestAreaInfo.ID = targetID;
            mForestAreaInfoMap.Add(targetID, forestAreaInfo);
            RemoveForestAreaInfo(srcID);
            forestAreaInfo.GetLanguageData().ID = targetID;
            SaveForestAreaInfo(targetID);
            ret = true;
        }
        return ret;
    }
    /// <summary>
    /// Same rename steps as SetForestAreaInfoID, applied to object definitions.
    /// </summary>
    public bool SetForestObjectInfoID(string srcID, string targetID)
    {
        bool ret = false;
        ForestObjectInfo forestObjectInfo = GetForestObjectInfo(srcID);
        if (forestObjectInfo != null && !string.Equals(srcID, targetID) && !mForestObjectInfoMap.ContainsKey(targetID))
        {
            forestObjectInfo.ID = targetID;
            mForestObjectInfoMap.Add(targetID, forestObjectInfo);
            RemoveForestObjectInfo(srcID);
            forestObjectInfo.GetLanguageData().ID = targetID;
            SaveForestObjectInfo(targetID);
            ret = true;
        }
        return ret;
    }
    #endregion

    /// <summary>
    /// Both ignore the building ID and count every forest worker, matching the single BuildingID
    /// kept in the user data.
    /// </summary>
    public int GetChrCount(int buildingID)
    {
        return mUserData.WorkDataMap.Count;
    }

    public bool IsWorking(int buildingID)
    {
        return mUserData.WorkDataMap.Count > 0;
    }

    public void Fix()
    {

    }
}

/// <summary>
/// One character's forest trip, stored in user data and recycled through GenericPool.
/// </summary>
public class ForestWorkData
{
    public int ChrID;
    public List<int> ScheduledWorkList;
    /// <summary>
    /// 0 while heading out, 1 while searching, any other value (2 is the one set) while working on
    /// FrostObjectID; GameUpdate and GetDispatchName branch on it.
    /// </summary>
    public int WorkStatus;
    public string AreaID;
    /// <summary>
    /// Object picked by the last search; null when that search found nothing.
    /// </summary>
    public string FrostObjectID;
    /// <summary>
    /// Raw progress in the current phase, reset to 0 at each phase change.
    /// </summary>
    public float Progress;
    public List<int> FoodList;//前往森林的食物
    public List<int> Backpack;//背包中的东西
}

/// <summary>
/// Static definition of a forest object: the progress it takes and the products it can yield.
/// </summary>
public class ForestObjectInfo
{
    public string ID;
    public int WorkType;
    /// <summary>
    /// Localized text ID shown before the object's name in GetDispatchName.
    /// </summary>
    public int WorkNameID;
    public List<ForestObjectProductInfo> ProductList;
    /// <summary>
    /// Raw progress a worker must accumulate at this object before its products are rolled.
    /// </summary>
    public int Progress;

    /// <summary>
    /// Attached after load or creation; holds the Name and Desc texts, saved separately through
    /// LocalizationManager.
    /// </summary>
    private LanguageData mLanguageData;

    public LanguageData GetLanguageData()
    {
        return mLanguageData;
    }

    public void SetLanguageData(LanguageData languageData)
    {
        mLanguageData = languageData;
    }

    /// <summary>
    /// Both read keys that CreateForestObjectInfo fills, and need language data attached first.
    /// </summary>
    public string GetName()
    {
        return mLanguageData.GetText("Name");
    }

    public string GetDesc()
    {
        return mLanguageData.GetText("Desc");
    }
}

/// <summary>
/// One possible yield of an object, rolled each time a worker finishes it.
/// </summary>
public class ForestObjectProductInfo
{
    public string ItemInfoID;
    /// <summary>
    /// Percent chance: 100 or more always passes, 0 or less never does.
    /// </summary>
    public int Probability;
    /// <summary>
    /// Number of GenerateItemDataFromInfo calls made when the roll passes; each call can add more
    /// than one item.
    /// </summary>
    public int Amount;
}

public class ForestObjectWeightData
{
    public string ObjectID;
    public int Weight;
}
