/*
 * Keeps all map entities: MapEntityInfo definitions loaded from game data, per-save instances in
 * mUserData keyed by data ID, and an editor copy of the shipped instance files. LoadGameData reads
 * every definition. LoadUserData rebuilds the instance set from the save plus unseen shipped
 * files, creates missing targets and places each instance in its region, and time events scan
 * every instance. Creation and DestructEntity keep the instance dictionary, used-ID map,
 * info-to-ID lists, region lists and name cache in step, with destruction during updates deferred
 * to LateUpdate. Editor methods create, rename, save and delete shipped files and rewrite
 * references in other models.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapEntityModel : ModelBase<MapEntityModel>
{
    #region Fields
    // UserData
    public MapEntityUserData mUserData;

    // GameData
    public MapEntityGameData mGameData;

    // 实体信息
    public Dictionary<string, MapEntityInfo> mEntityInfoDict;

    // 编辑器存储
    public Dictionary<string, MapEntityData> mEditorEntityDataDict;

    // 实体ID对应实体数据ID
    public Dictionary<string, List<string>> mEntityIDsMap;

    // 数据ID对应InfoID
    public Dictionary<string, List<string>> mEditorEntityIDsMap;

    // 待销毁的实体数据
    public List<string> mDestructableList;

    /// <summary>
    /// Receives load errors; set by Init, so LoadGameData must not run before Init.
    /// </summary>
    private ILogService mLogService;
    #endregion

    #region Path
    private const string ModelDataPath = "MapEntity/MapEntity";
    /// <summary>
    /// Each definition sits in a folder named after its ID holding a file of the same name: info X
    /// loads from MapEntity/MapEntityInfo/X/X, and RemoveEntityInfo deletes that folder.
    /// </summary>
    private const string EntityInfoPath = "MapEntity/MapEntityInfo/{0}/{0}";
    private const string EntityDataPath = "MapEntity/MapEntityData/{0}";
    private const string EntityDataDir = "MapEntity/MapEntityData/";
    private const string EntityInfoDir = "MapEntity/MapEntityInfo/";
    #endregion Path

    #region Common
    /// <summary>
    /// Must run before any subscribed event fires, because it creates every lookup the handlers
    /// use. SaveGame and LoadUserData pass the save slot index.
    /// </summary>
    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "MapEntity";
        mEntityInfoDict = new Dictionary<string, MapEntityInfo>();
        mEditorEntityDataDict = new Dictionary<string, MapEntityData>();
        mEntityIDsMap = new Dictionary<string, List<string>>();
        mEditorEntityIDsMap = new Dictionary<string, List<string>>();
        mDestructableList = new List<string>();
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener("Time.OnQuarterChanged", OnQuarterChanged);
        EventDispatcher.AddListener("Time.OnDayChanged", OnDayChanged);
        EventDispatcher.AddListener("NewGameStepOne", NewGameStepOne);
    }

    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<MapEntityGameData>(ModelDataPath, DataType.Game);

        // Without the model file nothing else is loaded, leaving mEntityInfoDict empty.
        if (mGameData == null) {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
            return;
        }

        List<string> infoIDList = ListPool<string>.Get();
        DataManager dataManager = Singleton<DataManager>.Instance;
        // Every folder name under the definition directory is taken as an info ID; folders whose
        // file fails to load are skipped by LoadEntityInfo.
        dataManager.GetAllDirName(ref infoIDList, EntityInfoDir, DataType.Game);

        for (int i = 0; i < infoIDList.Count; i++) {
            string infoID = infoIDList[i];
            LoadEntityInfo(infoID);
        }

        ListPool<string>.Recycle(infoIDList);
    }

    public void LoadUserData(int index)
    {
        // Lists are emptied but their keys kept, because the loop below refills them from the
        // loaded save; any destruction still queued from before is dropped.
        mDestructableList.Clear();

        foreach (var idsKv in mEntityIDsMap) {
            idsKv.Value.Clear();
        }

        mUserData = Singleton<DataManager>.Instance.Load<MapEntityUserData>(ModelDataPath, DataType.User, index);

        // No save in this slot: start a fresh instance set from every shipped instance file.
        if (mUserData == null) {
            mUserData = new MapEntityUserData {
                FollowerList = new List<string>(),
                mEntityDataDict = new Dictionary<string, MapEntityData>(),
                UsedEntityIDMap = new Dictionary<string, bool>(),
                mEntityNameMap = new Dictionary<string, string>()
            };

            List<string> entityDataIDList = ListPool<string>.Get();
            DataManager dataManager = Singleton<DataManager>.Instance;
            dataManager.GetAllFileName(ref entityDataIDList, EntityDataDir, DataType.Game);

            for (int i = 0; i < entityDataIDList.Count; i++) {
                string entityDataID = entityDataIDList[i];
                LoadEntityData(entityDataID);
            }

            ListPool<string>.Recycle(entityDataIDList);
        }
        else {
            List<string> entityIDList = ListPool<string>.Get();
            var unusedEntityIDMap = DictionaryPool<string, bool>.Get();
            DataManager dataManager = Singleton<DataManager>.Instance;
            dataManager.GetAllFileName(ref entityIDList, EntityDataDir, DataType.Game);
            // unusedEntityIDMap collects every shipped file name. Files not yet in UsedEntityIDMap
            // are loaded, so files added after the save was written appear. Instances the save
            // already knows, including destroyed ones, are not brought back, because
            // DestructEntity leaves UsedEntityIDMap untouched.
            for (int i = 0; i < entityIDList.Count; i++) {
                var entityID = entityIDList[i];
                unusedEntityIDMap[entityID] = true;
                if (!mUserData.UsedEntityIDMap.ContainsKey(entityID)) {
                    LoadEntityData(entityIDList[i]);
                }
            }

            // Non-dynamic instances whose shipped file no longer exists are collected first and
            // destroyed afterwards, since removing from mEntityDataDict while enumerating it would
            // throw.
            var destructList = ListPool<MapEntityData>.Get();

            foreach (var entityKv in mUserData.mEntityDataDict) {
                var entityData = entityKv.Value;
                if (!entityData.Dynamic && !unusedEntityIDMap.ContainsKey(entityKv.Key)) {
                    destructList.Add(entityData);
                }
            }

            for (int i = 0; i < destructList.Count; i++) {
                var entityID = destructList[i];
                DestructEntity(entityID, true);
            }

            ListPool<string>.Recycle(entityIDList);
            ListPool<MapEntityData>.Recycle(destructList);
            DictionaryPool<string, bool>.Recycle(unusedEntityIDMap);
        }

        // Rebuilds runtime lookups for every instance, whether it came from the save or from
        // shipped files.
        foreach (var kv in mUserData.mEntityDataDict) {
            var entityDataID = kv.Key;
            var entityData = kv.Value;
            MapEntityInfo info = GetEntityInfo(entityData.InfoID);
            var isCreated = false;
            // TargetID -1 marks an instance with no backing object yet, as the editor creates
            // them. The matching model builds one from the info's TargetID, and isCreated tells
            // Init it is new. For items, InitialCount sets how many are generated, and the first
            // generated item becomes the target.
            if (entityData.TargetID == -1) {
                isCreated = true;
                switch (entityData.Type) {
                    case (int)MapEntityType.Character: {
                        var characterModel = SingletonMonoBehaviour<CharacterModel>.Instance;
                        entityData.TargetID = characterModel.AddChrFromInfo(info.TargetID).ID;
                        break;
                    }
                    case (int)MapEntityType.Item: {
                        List<ItemData> itemDatas;
                        using (ListPool<ItemData>.Block(out itemDatas)) {
                            int count = ((ItemEntity)entityData).InitialCount;
                            ItemModel itemModel = SingletonMonoBehaviour<ItemModel>.Instance;
                            itemModel.GenerateItemDataFromInfo(info.TargetID, itemDatas, count);
                            entityData.TargetID = itemDatas[0].ID;
                        }
                        break;
                    }
                    case (int)MapEntityType.EnvironmentObj: {
                        var envModel = SingletonMonoBehaviour<EnvironmentObjModel>.Instance;
                        entityData.TargetID = envModel.GenerateEnvObjData(info.TargetID).ID;
                        break;
                    }
                }
            }

            // Init runs after any target creation so it sees the final TargetID.
            entityData.Init(isCreated);
            var entityDataList = default(List<string>);

            if (mEntityIDsMap.TryGetValue(entityData.InfoID, out entityDataList)) {
                entityDataList.Add(entityData.ID);
            }
            else {
                mEntityIDsMap[entityData.InfoID] = new List<string> { entityData.ID };
            }

            // The shipped file for this ID, if any, overrides the saved Coagents and ActiveAttack
            // of characters and may move the instance.
            MapEntityData originData = GetOriginData(entityData.ID);

            if (originData != null) {
                var characterData = entityData as CharacterEntity;
                if (null != characterData) {
                    characterData.Coagents.Clear();
                    characterData.Coagents.AddRange(((CharacterEntity)originData).Coagents);
                    characterData.ActiveAttack = ((CharacterEntity)originData).ActiveAttack; //ActiveAttack也更新一下 不需要原本的值
                }

                // Example: the editor moves an instance from region A to B. A saved instance still
                // at its old origin A follows to B, while one that play moved elsewhere stays put.
                // Either way the origin becomes B unless OriginLocationChanged is set.
                if (!entityData.OriginLocationChanged) {
                    // 如果没有修改过初始位置信息 则同步为编辑器中设置的初始位置 否则保留存储文件里的值
                    if (entityData.LocationID.Equals(entityData.OriginLocationID) && entityData.RegionID.Equals(entityData.OriginRegionID)) {
                        entityData.LocationID = originData.LocationID;
                        entityData.RegionID = originData.RegionID;
                    }

                    entityData.OriginLocationID = originData.LocationID;
                    entityData.OriginRegionID = originData.RegionID;
                }
            }

            var mapModel = SingletonMonoBehaviour<MapModel>.Instance;
            var regionInfo = mapModel.GetRegionInfo(entityData.LocationID, entityData.RegionID);
            // A saved position that no longer names a region falls back to the shipped position;
            // without a shipped file the instance stays in the dictionary but in no region list.
            if (regionInfo == null) {
                if (originData != null) {
                    entityData.LocationID = originData.LocationID;
                    entityData.RegionID = originData.RegionID;
                    regionInfo = mapModel.GetRegionInfo(originData.LocationID, originData.RegionID);
                    regionInfo.EntityIDList.Add(entityData.ID);
                }
            }
            else {
                regionInfo.EntityIDList.Add(entityData.ID);
            }

            // Fills the cache read by GetEntityName.
            this.mUserData.mEntityNameMap[entityData.ID] = entityData.GetName();
        }
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(ModelDataPath, mUserData, DataType.User, index);
    }


    // Game
    public Dictionary<string, MapEntityInfo> GetALLMapEntityInfoMap()
    {
        // Returns the live dictionary; editor code enumerates it.
        return mEntityInfoDict;
    }

    /// <summary>
    /// Null or empty IDs give null. A definition missing from mEntityInfoDict is read from disk and
    /// given its language data, but it is not stored, so each such call loads it again and returns
    /// a separate object.
    /// </summary>
    public MapEntityInfo GetEntityInfo(string entityInfoID)
    {
        if (!String.IsNullOrEmpty(entityInfoID)) {
            MapEntityInfo info = null;
            mEntityInfoDict.TryGetValue(entityInfoID, out info);

            if (info == null) {
                string path = string.Format(EntityInfoPath, entityInfoID);
                info = Singleton<DataManager>.Instance.Load<MapEntityInfo>(path, DataType.Game);

                if (info != null) {
                    LocalizationManager localizationManager = Singleton<LocalizationManager>.Instance;
                    LanguageData languageData = localizationManager.GetLanguageData((int)LocalizationType.MapEntity, entityInfoID);
                    info.SetLanguageData(languageData);
                }
            }

            return info;
        }

        return null;
    }


    // User
    public MapEntityData GetEntityData(string entityDataID)
    {
        MapEntityData entityData = null;
        // Null for an unknown or destroyed ID; DestructEntity(string) passes that null on and
        // returns early.
        mUserData.mEntityDataDict.TryGetValue(entityDataID, out entityData);
        return entityData;
    }

    public MapEntityData GetEditorEntityData(string entityDataID)
    {
        MapEntityData entityData = null;
        mEditorEntityDataDict.TryGetValue(entityDataID, out entityData);
        return entityData;
    }

    public Dictionary<string, MapEntityData> GetEditorAllEntityDataMap()
    {
        return mEditorEntityDataDict;
    }

    public Dictionary<string, MapEntityData> GetAllEntityDataMap()
    {
        return mUserData.mEntityDataDict;
    }

    public string GetNextDataID()
    {
        // Post-increment: with NextID 41 the instance gets "41" and NextID becomes 42, so runtime
        // IDs are decimal strings counted up per save.
        return (mUserData.NextID++).ToString();
    }

    public MapEntityData GetOriginData(string entityDataID)
    {
        // Reads the shipped instance file afresh on each call; LoadUserData uses it to compare
        // saved instances with the editor's version.
        string path = string.Format(EntityDataPath, entityDataID);
        return Singleton<DataManager>.Instance.Load<MapEntityData>(path, DataType.Game);
    }

    public List<string> GetEntityIDList(string infoID)
    {
        List<string> entityIDList = null;
        // Null when no instance of this info exists; DestructEntity removes a list once it
        // empties.
        mEntityIDsMap.TryGetValue(infoID, out entityIDList);
        return entityIDList;
    }

    /// <summary>
    /// Wraps an existing character, item or environment object (targetDataID) in one new dynamic
    /// instance; count is used only as the item count. With -1 it delegates to the overload that
    /// generates new targets. The instance is registered but not placed in any region.
    /// </summary>
    public void CreateEntityData(string targetInfoID, int count, List<MapEntityData> result, int targetDataID = -1)
    {
        string infoID = targetInfoID;
        if (targetDataID == -1) {
            // With three arguments, overload resolution prefers the method without optional
            // parameters, so this calls the generating overload rather than recursing.
            this.CreateEntityData(infoID, count, result);
            return;
        }

        MapEntityInfo info = GetEntityInfo(infoID);
        switch ((int)info.Type) {
            case (int)MapEntityType.Character: {
                var data = new CharacterEntity(GetNextDataID(), infoID, targetDataID) {
                    Dynamic = true
                };
                result.Add(data);
            }

                break;
            case (int)MapEntityType.Item: {
                var data = new ItemEntity(GetNextDataID(), infoID, targetDataID, count) {
                    Dynamic = true
                };
                result.Add(data);
            }

                break;
            case (int)MapEntityType.EnvironmentObj: {
                var data = new EnvironmentEntity(GetNextDataID(), infoID, targetDataID) {
                    Dynamic = true
                };
                result.Add(data);
            }

                break;
        }

        // Every entry of result, including any the caller passed in, is initialized and added with
        // Dictionary.Add, which throws if its ID is already registered.
        for (int i = 0; i < result.Count; i++) {
            MapEntityData entityData = result[i];
            entityData.Init(true);
            mUserData.mEntityDataDict.Add(entityData.ID, entityData);
            mUserData.UsedEntityIDMap[entityData.ID] = true;

            List<string> entityDataList;

            if (!mEntityIDsMap.TryGetValue(infoID, out entityDataList)) {
                entityDataList = new List<string>();
                mEntityIDsMap[infoID] = entityDataList;
            }

            entityDataList.Add(entityData.ID);
            this.mUserData.mEntityNameMap[entityData.ID] = entityData.GetName();
        }
    }

    /// <summary>
    /// Generates new targets from the info and wraps each in a dynamic instance. Characters and
    /// environment objects get one instance per object, count times. Items get one instance per
    /// item data the item model returns for count, each with 1 as its count.
    /// </summary>
    public void CreateEntityData(string infoID, int count, List<MapEntityData> result)
    {
        MapEntityInfo info = this.GetEntityInfo(infoID);

        switch ((int)info.Type) {
            case (int)MapEntityType.Character: {
                for (int i = 0; i < count; i++) {
                    var characterModel = SingletonMonoBehaviour<CharacterModel>.Instance;
                    Character chr = characterModel.AddChrFromInfo(info.TargetID);
                    result.Add(new CharacterEntity(GetNextDataID(), infoID, chr.ID));
                    result[i].Dynamic = true;
                }

                break;
            }
            case (int)MapEntityType.Item: {
                List<ItemData> itemDatas;
                using (ListPool<ItemData>.Block(out itemDatas)) {
                    ItemModel itemModel = SingletonMonoBehaviour<ItemModel>.Instance;
                    itemModel.GenerateItemDataFromInfo(info.TargetID, itemDatas, count);

                    for (int i = 0; i < itemDatas.Count; i++) {
                        result.Add(new ItemEntity(GetNextDataID(), infoID, itemDatas[i].ID, 1));
                        result[i].Dynamic = true;
                    }
                }

                break;
            }
            case (int)MapEntityType.EnvironmentObj: {
                var envModel = SingletonMonoBehaviour<EnvironmentObjModel>.Instance;
                for (int i = 0; i < count; i++) {
                    EnvironmentObjData envObjData = envModel.GenerateEnvObjData(info.TargetID);
                    result.Add(new EnvironmentEntity(GetNextDataID(), infoID, envObjData.ID));
                    result[i].Dynamic = true;
                }

                break;
            }
        }

        // Same registration as the other overload: Init(true), the instance dictionary, the
        // used-ID map, the info's ID list and the name cache.
        for (int i = 0; i < result.Count; i++) {
            MapEntityData entityData = result[i];
            entityData.Init(true);
            mUserData.mEntityDataDict.Add(entityData.ID, entityData);
            mUserData.UsedEntityIDMap[entityData.ID] = true;
            List<string> entityDataList;

            if (!mEntityIDsMap.TryGetValue(infoID, out entityDataList)) {
                entityDataList = new List<string>();
                mEntityIDsMap[infoID] = entityDataList;
            }

            entityDataList.Add(entityData.ID);

            this.mUserData.mEntityNameMap[entityData.ID] = entityData.GetName();
        }
    }

    /// <summary>
    /// Builds a corpse from the dead entity's target and wraps it, with the given backpack list, in
    /// a dynamic instance of the info named by mGameData.corpseInfoID. The source instance is left
    /// in place, and the caller's list is cleared after construction.
    /// </summary>
    public MapEntityData CreateCorpseEntity(string entityID, List<int> backPackList)
    {
        MapEntityData normalEntityData = this.GetEntityData(entityID);

        var corpseModel = SingletonMonoBehaviour<CorpseModel>.Instance;
        var corpse = corpseModel.GenerateCorpse(normalEntityData.TargetID);

        var ce = new CorpseEntity(this.GetNextDataID(), this.mGameData.corpseInfoID, corpse.ID, backPackList) {
            Dynamic = true
        };
        ce.Init(true);
        backPackList.Clear();
        this.mUserData.mEntityDataDict.Add(ce.ID, ce);
        this.mUserData.UsedEntityIDMap[ce.ID] = true;

        List<string> entityDataList;

        if (!mEntityIDsMap.TryGetValue(this.mGameData.corpseInfoID, out entityDataList)) {
            entityDataList = new List<string>();
            mEntityIDsMap[this.mGameData.corpseInfoID] = entityDataList;
        }

        entityDataList.Add(ce.ID);

        return ce;
    }

    /// <summary>
    /// fileName names a shipped instance file under EntityDataDir. An instance whose info can't be
    /// found is returned as null and not registered; otherwise it is added with Dictionary.Add, so
    /// a file whose ID is already present throws.
    /// </summary>
    public MapEntityData LoadEntityData(string fileName)
    {
        MapEntityData entityData;
        using (Zstring.Block()) {
            string path = ((Zstring)EntityDataDir + (Zstring)fileName).ToString();
            entityData = Singleton<DataManager>.Instance.Load<MapEntityData>(path, DataType.Game);

            if (GetEntityInfo(entityData.InfoID) == null)
                return null;

            mUserData.mEntityDataDict.Add(entityData.ID, entityData);
            mUserData.UsedEntityIDMap[entityData.ID] = true;
        }

        return entityData;
    }

    /// <summary>
    /// Unlike GetEntityInfo, this stores the definition under the given ID, replacing any earlier
    /// one; a failed load leaves the dictionary unchanged.
    /// </summary>
    public void LoadEntityInfo(string entityInfoID)
    {
        string path = string.Format(EntityInfoPath, entityInfoID);
        MapEntityInfo info = Singleton<DataManager>.Instance.Load<MapEntityInfo>(path, DataType.Game);

        if (info != null) {
            mEntityInfoDict[entityInfoID] = info;
            LanguageData languageData = Singleton<LocalizationManager>.Instance.GetLanguageData((int)LocalizationType.MapEntity, entityInfoID);
            info.SetLanguageData(languageData);
        }
    }

    /// <summary>
    /// Unknown or already destroyed IDs resolve to null, which the other overload ignores, so
    /// repeated requests are harmless.
    /// </summary>
    public void DestructEntity(string entityID)
    {
        this.DestructEntity(this.GetEntityData(entityID));
    }

    /// <summary>
    /// Destructs the entity. Please always use this function instead of manipulating the dictionary directly.
    /// </summary>
    /// <param name="entityData">Entity data.</param>
    public void DestructEntity(MapEntityData entityData, bool releaseTarget = true)
    {
        if (entityData == null)
            return;

        // Teardown order: leave the region list, release the target object if asked, drop the ID
        // from its info list (removing an emptied list), then remove it from the instance
        // dictionary. UsedEntityIDMap and the name cache keep the ID, so a destroyed shipped
        // instance stays gone on later loads.
        MapEntityInfo info = this.GetEntityInfo(entityData.InfoID);
        RegionInfo regionInfo = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(entityData.LocationID, entityData.RegionID);

        if (regionInfo != null) {
            regionInfo.EntityIDList.Remove(entityData.ID);
        }

        if (releaseTarget) {
            entityData.Release();
        }

        List<string> entityDataList;

        if (mEntityIDsMap.TryGetValue(entityData.InfoID, out entityDataList)) {
            entityDataList.Remove(entityData.ID);

            if (entityDataList.Count == 0) {
                mEntityIDsMap.Remove(entityData.InfoID);
            }
        }

        this.mUserData.mEntityDataDict.Remove(entityData.ID);

        // Only the view of the player's current region is told to hide the entity.
        if (SingletonMonoBehaviour<MapModel>.Instance.IsPlayerPosition(entityData.LocationID, entityData.RegionID)) {
            EventDispatcher.Broadcast("Map.ShowEntity", entityData.ID, false);
        }

        if (null != SingletonMonoBehaviour<MapModel>.Instance.InteractingEntity &&
            SingletonMonoBehaviour<MapModel>.Instance.InteractingEntity.ID.Equals(entityData.ID)) {
            SingletonMonoBehaviour<MapModel>.Instance.InteractingEntity = null;
        }

        // info is dereferenced here, so the instance's definition must still resolve.
        if (info.CheckAttributes(EntityAttributes.IdleMan)) {
            SingletonMonoBehaviour<SchoolModel>.Instance.RemoveIdleMan(entityData.ID);
        }

        SingletonMonoBehaviour<RandomQuestModel>.Instance.OnEntityDestructed(entityData.ID);
    }

    /// <summary>
    /// On a new game every instance gets a first scan and then a first daily update.
    /// </summary>
    private void NewGameStepOne()
    {
        foreach (var kv in mUserData.mEntityDataDict) {
            var entity = kv.Value;
            entity.Scan();
            entity.OnDayUpdated();
        }
    }

    /// <summary>
    /// Enumerates mEntityDataDict, so Scan and OnDayUpdated must not destroy entities directly,
    /// since removing during the loop would invalidate the enumerator. AddToDestructionList defers
    /// that removal to LateUpdate.
    /// </summary>
    private void OnQuarterChanged()
    {
        foreach (var kv in mUserData.mEntityDataDict) {
            var entity = kv.Value;
            entity.Scan();
        }
    }

    private void OnDayChanged()
    {
        foreach (var kv in mUserData.mEntityDataDict) {
            var entity = kv.Value;
            entity.OnDayUpdated();
        }
    }

    /// <summary>
    /// As a Unity message this runs after all Update calls in a frame. Queued IDs are destroyed
    /// from last to first; an ID queued twice is destroyed once, because the second lookup finds
    /// nothing. The queue is cleared only after all are processed.
    /// </summary>
    void LateUpdate()
    {
        if (mDestructableList.Count > 0) {
            for (int i = mDestructableList.Count - 1; i >= 0; i--) {
                this.DestructEntity(mDestructableList[i]);
            }

            mDestructableList.Clear();
        }
    }

    public void AddToDestructionList(string entityID)
    {
        this.mDestructableList.Add(entityID);
    }

    /// <summary>
    /// 计算成功偷取的概率.
    /// </summary>
    /// <param name="thief">窃取者.</param>
    /// <param name="itemData">被盗取的物品.</param>
    /// <param name="amount">盗取的数量.</param>
    /// <returns>成功的概率.</returns>
    public float CalcStealingSuccessRate(Character thief, ItemData itemData, int amount)
    {
        // Example: ShenFa 50 gives 500. For an item of practical value 10 and Weight 2 with amount
        // 1, log base e² of 200 is about 2.65; times 500 that is about 1325, and weight 2 × 0.5
        // adds 1, so meta is about 1326. The rate is 500 / 1826, about 0.27, kept between 0.01 and
        // 0.9.
        int shenFa = thief.GetCurrentValue(CharacterPropertyType.ShenFa) * 10;
        int weight = itemData.GetProperty("Weight") * amount;
        // Mathf.Log with base e² halves the natural log, so doubling value times amount adds about
        // 173 to meta.
        float meta = Mathf.Log(itemData.GetPracticalValue() * amount * 20f, Mathf.Exp(2)) * 500.0f;
        meta += weight * 0.5f;

        // shenFa is an int but the sum is float, so this is float division.
        return Mathf.Clamp(shenFa / (shenFa + meta), 0.01f, 0.9f);
    }

    public void SetFollower(string entityID, bool isFollow)
    {
        // Created on first use if the loaded data has none.
        if (null == mUserData.FollowerList) {
            mUserData.FollowerList = new List<string>();
        }

        // Adding never duplicates an ID; removing an absent ID does nothing.
        if (isFollow) {
            if (!mUserData.FollowerList.Contains(entityID))
                mUserData.FollowerList.Add(entityID);
        }
        else {
            mUserData.FollowerList.Remove(entityID);
        }
    }

    public List<string> GetFollowerList()
    {
        return mUserData.FollowerList;
    }

    /// <summary>
    /// 获得实体名称
    /// </summary>
    /// <param name="entityID"></param>
    /// <returns></returns>
    public string GetEntityName(string entityID)
    {
        // Names are cached by LoadUserData and CreateEntityData; any other ID gives an empty
        // string.
        if (mUserData.mEntityNameMap.TryGetValue(entityID, out var name)) {
            return name;
        }

        return String.Empty;
    }



    #endregion Common

    #region Editor
    /// <summary>
    /// Fills the editor copy from every shipped instance file. Entries are added with
    /// Dictionary.Add, so calling this twice without clearing throws on the first repeated ID.
    /// </summary>
    public void LoadByEditor()
    {
        List<string> entityDataIDList = ListPool<string>.Get();
        DataManager dataManager = Singleton<DataManager>.Instance;
        dataManager.GetAllFileName(ref entityDataIDList, EntityDataDir, DataType.Game);

        for (int i = 0; i < entityDataIDList.Count; i++) {
            string entityDataID = entityDataIDList[i];
            LoadEntityDataByEditor(entityDataID);
        }

        ListPool<string>.Recycle(entityDataIDList);
    }

    /// <summary>
    /// Does nothing for an ID not in mEntityInfoDict.
    /// </summary>
    public void SaveEntityInfo(string infoID)
    {
        MapEntityInfo entityInfo = null;

        if (mEntityInfoDict.TryGetValue(infoID, out entityInfo)) {
            SaveEntityInfo(entityInfo);
        }
    }

    /// <summary>
    /// Writes the definition to its folder and its language data to the localization store, which
    /// GetEntityInfo and LoadEntityInfo read back on load.
    /// </summary>
    public void SaveEntityInfo(MapEntityInfo entityInfo)
    {
        string path = string.Format(EntityInfoPath, entityInfo.ID);
        DataManager dataManager = Singleton<DataManager>.Instance;
        dataManager.Save(path, entityInfo, DataType.Game);
        LocalizationManager localizationManager = Singleton<LocalizationManager>.Instance;
        localizationManager.SaveLanguageData((int)LocalizationType.MapEntity, entityInfo.ID, entityInfo.GetLanguageData());
    }

    /// <summary>
    /// Deletes the definition's whole folder and removes it from mEntityInfoDict.
    /// </summary>
    public void RemoveEntityInfo(string infoID)
    {
        DataManager dataManager = Singleton<DataManager>.Instance;
        dataManager.DeleteDir(EntityInfoDir + infoID, DataType.Game);
        mEntityInfoDict.Remove(infoID);
    }

    public void SaveEntityDataByEditor(MapEntityData entityData)
    {
        string path = string.Format(EntityDataPath, entityData.ID);
        DataManager dataManager = Singleton<DataManager>.Instance;
        dataManager.Save(path, entityData, DataType.Game);
        Debug.Log("实体" + entityData.ID + "数据保存完成");
    }

    /// <summary>
    /// Saves the model-wide game data, such as the corpse info ID.
    /// </summary>
    public void SaveInfo()
    {
        DataManager dataManager = Singleton<DataManager>.Instance;
        dataManager.Save(ModelDataPath, mGameData, DataType.Game);
    }

    public void SaveAllInfoByEditor()
    {
        Dictionary<string, MapEntityInfo>.ValueCollection valueCollection = mEntityInfoDict.Values;

        foreach (MapEntityInfo entityInfo in valueCollection) {
            this.SaveEntityInfo(entityInfo);
        }
    }

    public void SaveAllDataByEditor()
    {
        foreach (var kv in mEditorEntityDataDict) {
            SaveEntityDataByEditor(kv.Value);
        }
    }

    /// <summary>
    /// Deletes only the file; the editor dictionary and ID lists are untouched.
    /// </summary>
    public void DeleteEntityData(string entityDataID)
    {
        string path = string.Format(EntityDataPath, entityDataID);
        DataManager dataManager = Singleton<DataManager>.Instance;
        dataManager.DeleteData(path, DataType.Game);
    }

    /// <summary>
    /// Unlike LoadEntityData, this keeps an instance even if its info doesn't exist, and also
    /// indexes it by info ID for the editor.
    /// </summary>
    public MapEntityData LoadEntityDataByEditor(string fileName)
    {
        using (Zstring.Block()) {
            string path = ((Zstring)EntityDataDir + (Zstring)fileName).ToString();
            MapEntityData data = Singleton<DataManager>.Instance.Load<MapEntityData>(path, DataType.Game);

            if (data != null) {
                mEditorEntityDataDict.Add(data.ID, data);

                List<string> entityDataList;

                if (mEditorEntityIDsMap.TryGetValue(data.InfoID, out entityDataList)) {
                    entityDataList.Add(data.ID);
                }
                else {
                    mEditorEntityIDsMap[data.InfoID] = new List<string> { data.ID };
                }
            }

            return data;
        }
    }

    public List<string> GetEditorEntityIDList(string infoID)
    {
        List<string> entityIDList = null;
        mEditorEntityIDsMap.TryGetValue(infoID, out entityIDList);
        return entityIDList;
    }

    /// <summary>
    /// Editor IDs have the form info_n_time. n is one more than the highest n among this info's
    /// editor IDs that start with the info ID: with Wolf_0_… and Wolf_3_… the next is Wolf_4_
    /// followed by the current time as yyyyMMddHHmmss, and with none it is Wolf_0_. An info ID
    /// containing '_' never matches the first part, so its counter stays 0 and only the time tells
    /// IDs apart.
    /// </summary>
    public string GetNextDataIDByEditor(string entityInfoID)
    {
        List<string> entityDataIDList = this.GetEditorEntityIDList(entityInfoID);
        int id = -1;

        if (entityDataIDList != null) {
            for (int i = 0; i < entityDataIDList.Count; i++) {
                string[] strArray = entityDataIDList[i].Split('_');
                if (strArray.Length >= 2 && strArray[0] == entityInfoID && int.TryParse(strArray[1], out var temp)) {
                    if (temp > id)
                        id = temp;
                }
            }
        }

        ++id;
        return entityInfoID + "_" + id + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
    }

    /// <summary>
    /// Creates non-dynamic instances with no target (-1); LoadUserData builds the target on load.
    /// Each ID is added to mEditorEntityIDsMap before the next is made, which keeps
    /// GetNextDataIDByEditor's counter rising within one call.
    /// </summary>
    public List<MapEntityData> CreateEntityDataByEditor(string infoID, int count, List<MapEntityData> result)
    {
        MapEntityInfo info = this.GetEntityInfo(infoID);

        switch ((int)info.Type) {
            case (int)MapEntityType.Character: {
                for (int i = 0; i < count; i++) {
                    MapEntityData data = new CharacterEntity(this.GetNextDataIDByEditor(infoID), infoID, -1);
                    result.Add(data);
                    data.Dynamic = false;
                    mEditorEntityDataDict.Add(data.ID, data);

                    List<string> entityDataList;

                    if (!mEditorEntityIDsMap.TryGetValue(infoID, out entityDataList)) {
                        entityDataList = new List<string>();
                        mEditorEntityIDsMap[infoID] = entityDataList;
                    }

                    entityDataList.Add(data.ID);
                }
            }
                break;
            case (int)MapEntityType.Item: {
                ItemInfo itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(info.TargetID);
                // Items are split into full stacks plus a remainder: count 25 with MaxStack 10
                // gives two stacks of 10 and one of 5; count 20 gives exactly two stacks.
                int batch = count / itemInfo.MaxStack;
                int rest = count % itemInfo.MaxStack;

                for (int i = 0; i < batch; i++) {
                    MapEntityData data = new ItemEntity(this.GetNextDataIDByEditor(infoID), infoID, -1, itemInfo.MaxStack);
                    result.Add(data);
                    data.Dynamic = false;
                    mEditorEntityDataDict.Add(data.ID, data);

                    List<string> entityDataList;

                    if (!mEditorEntityIDsMap.TryGetValue(infoID, out entityDataList)) {
                        entityDataList = new List<string>();
                        mEditorEntityIDsMap[infoID] = entityDataList;
                    }

                    entityDataList.Add(data.ID);
                }

                if (rest > 0) {
                    MapEntityData data = new ItemEntity(this.GetNextDataIDByEditor(infoID), infoID, -1, rest);
                    result.Add(data);
                    data.Dynamic = false;
                    mEditorEntityDataDict.Add(data.ID, data);

                    List<string> entityDataList;

                    if (!mEditorEntityIDsMap.TryGetValue(infoID, out entityDataList)) {
                        entityDataList = new List<string>();
                        mEditorEntityIDsMap[infoID] = entityDataList;
                    }

                    entityDataList.Add(data.ID);
                }
            }
                break;
            case (int)MapEntityType.EnvironmentObj: {
                for (int i = 0; i < count; i++) {
                    MapEntityData data = new EnvironmentEntity(this.GetNextDataIDByEditor(infoID), infoID, -1);
                    result.Add(data);
                    data.Dynamic = false;
                    mEditorEntityDataDict.Add(data.ID, data);

                    List<string> entityDataList;

                    if (!mEditorEntityIDsMap.TryGetValue(infoID, out entityDataList)) {
                        entityDataList = new List<string>();
                        mEditorEntityIDsMap[infoID] = entityDataList;
                    }

                    entityDataList.Add(data.ID);
                }
            }
                break;
        }

        return result;
    }

    /// <summary>
    /// Removes only from the editor dictionary; the file and the mEditorEntityIDsMap entry stay.
    /// </summary>
    public void RemoveEntityByEditor(string entityDataID)
    {
        mEditorEntityDataDict.Remove(entityDataID);
    }

    /// <summary>
    /// Puts every editor instance in this location back into its region's list, without checking
    /// for IDs already there.
    /// </summary>
    public void RevertByEditor(string locationID)
    {
        foreach (var kv in mEditorEntityDataDict) {
            MapEntityData entityData = kv.Value;
            if (entityData.LocationID.Equals(locationID)) {
                RegionInfo regionInfo = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(locationID, entityData.RegionID);
                regionInfo.EntityIDList.Add(kv.Key);
            }
        }
    }

    /// <summary>
    /// Builds a blank definition whose ID equals targetID, plus language data with empty appear and
    /// disappear texts and one empty child per chat type from Reply up to integer value 2. It is
    /// added with Dictionary.Add, so an existing ID throws, and nothing is written to disk until
    /// SaveEntityInfo.
    /// </summary>
    public MapEntityInfo GenerateEntityInfo(string targetID, MapEntityType type)
    {
        MapEntityInfo info = new MapEntityInfo {
            ID = targetID,
            TargetID = targetID,
            Type = type,
            TimeTableList = new List<TimeTable>(),
            ResetInterval = 1,
            ItemPool = new Dictionary<string, RandomItem>()
        };
        LanguageData languageData = new LanguageData {
            ID = targetID,
            Map = new Dictionary<string, string>(),
            ChildMap = new Dictionary<string, LanguageData>(),
            Type = (int)LocalizationType.MapEntity,
        };

        languageData.SetText("AppearDesc", string.Empty);
        languageData.SetText("DisappearDesc", string.Empty);

        for (EntityChatType entityChatType = EntityChatType.Reply; (int)entityChatType < 3; entityChatType++) {
            LanguageData childLanguageData = new LanguageData {
                ID = entityChatType.FastToString((int)entityChatType),
                Map = new Dictionary<string, string>(),
                Type = (int)LocalizationType.MapEntity,
            };

            languageData.ChildMap[entityChatType.FastToString((int)entityChatType)] = childLanguageData;
        }

        info.SetLanguageData(languageData);
        mEntityInfoDict.Add(info.ID, info);
        return info;
    }

    /// <summary>
    /// Renames a definition and rewrites every reference it finds: localization map, editor
    /// instances (each re-saved), triggers, challengers, bounty template, shop table and random
    /// quest weights. Each other model is saved only if something changed. Returns false when the
    /// IDs are equal or srcID is unknown.
    /// </summary>
    public bool SetEntityInfoID(string srcID, string targetID)
    {
        var result = false;

        if (srcID != targetID && mEntityInfoDict.TryGetValue(srcID, out MapEntityInfo info)) {
            info.ID = targetID;
            LanguageData languageData = info.GetLanguageData();
            languageData.ID = targetID;
            Singleton<LocalizationManager>.Instance.mTextMap[(int)LocalizationType.MapEntity].Remove(srcID);
            Singleton<LocalizationManager>.Instance.mTextMap[(int)LocalizationType.MapEntity][targetID] = languageData;

            foreach (var kv in mEditorEntityDataDict) {
                MapEntityData entityData = kv.Value;
                if (entityData.InfoID.Equals(srcID)) {
                    entityData.InfoID = targetID;
                    SaveEntityDataByEditor(entityData);
                }
            }

            // Trigger data is saved only when a replacement happened.
            if (SingletonMonoBehaviour<TriggerModel>.Instance.ReplaceTriggerProperty(FunctionArgType.MapEntityInfo, srcID, targetID))
                SingletonMonoBehaviour<TriggerModel>.Instance.SaveByEditor();

            //挑战
            var isChange = false;
            foreach (var challengerInfo in SingletonMonoBehaviour<ChallengeModel>.Instance.mGameData.ChallengerInfoTable) {
                if (challengerInfo.EntityInfoID == srcID) {
                    challengerInfo.EntityInfoID = targetID;
                    isChange = true;
                }
            }

            if (isChange) {
                SingletonMonoBehaviour<ChallengeModel>.Instance.SaveInfo();
            }

            //赏金
            if (SingletonMonoBehaviour<BountyModel>.Instance.mGameData.BountyEntityTemplateID.Equals(srcID)) {
                SingletonMonoBehaviour<BountyModel>.Instance.mGameData.BountyEntityTemplateID = targetID;
                SingletonMonoBehaviour<BountyModel>.Instance.SaveInfo();
            }

            //商店
            if (SingletonMonoBehaviour<ShopModel>.Instance.mGameData.ShopInfoMap.TryGetValue(srcID, out var shopInfo)) {
                // The shop entry moves to the new key: added first, then the old key removed.
                SingletonMonoBehaviour<ShopModel>.Instance.mGameData.ShopInfoMap[targetID] = shopInfo;
                SingletonMonoBehaviour<ShopModel>.Instance.mGameData.ShopInfoMap.Remove(srcID);
                SingletonMonoBehaviour<ShopModel>.Instance.SaveByEditor();
            }

            //随机任务
            var questGameData = SingletonMonoBehaviour<RandomQuestModel>.Instance.GetAllQuestInfoMap().Values;
            foreach (var questInfo in questGameData) {
                var isChange1 = false;
                for (int i = 0; i < questInfo.EntityInfoList.Count; i++) {
                    var entityInfo = questInfo.EntityInfoList[i];
                    // The loop breaks right after changing the dictionary, because continuing the
                    // enumeration would throw.
                    foreach (var kvp in entityInfo.mEntityInfoWeightMap) {
                        if (kvp.Key == srcID) {
                            entityInfo.mEntityInfoWeightMap[targetID] = kvp.Value;
                            entityInfo.mEntityInfoWeightMap.Remove(srcID);
                            isChange1 = true;
                            break;
                        }
                    }
                }

                if (isChange1) {
                    SingletonMonoBehaviour<RandomQuestModel>.Instance.SaveQuestInfo(questInfo.ID);
                }
            }

            // The definition is stored and saved under the new ID before RemoveEntityInfo deletes
            // the old folder and key.
            mEntityInfoDict[targetID] = info;
            this.SaveEntityInfo(info);
            this.RemoveEntityInfo(srcID);
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Renames an editor instance and rewrites references in other characters' Coagents, random
    /// quest weights and four kinds of trigger arguments. The new file is saved before the old one
    /// is deleted. Returns false when the IDs are equal or srcID is not in the editor dictionary.
    /// </summary>
    public bool SetEntityDataID(string srcID, string targetID)
    {
        var result = false;

        if (srcID != targetID && mEditorEntityDataDict.TryGetValue(srcID, out MapEntityData entityData)) {
            entityData.ID = targetID;
            // Removed under the old key now and put back under the new one later, so the Coagents
            // scan below skips the renamed instance itself.
            mEditorEntityDataDict.Remove(srcID);
            List<MapEntityData> entityDatas = new List<MapEntityData>();

            foreach (MapEntityData data in mEditorEntityDataDict.Values) {
                if (data is CharacterEntity characterData && characterData.Coagents != null && characterData.Coagents.Contains(srcID)) {
                    characterData.Coagents.Remove(srcID);
                    characterData.Coagents.Add(targetID);
                    entityDatas.Add(characterData);
                }
            }

            for (int i = 0; i < entityDatas.Count; i++) {
                SaveEntityDataByEditor(entityDatas[i]);
            }

            //随机任务
            var questGameData = SingletonMonoBehaviour<RandomQuestModel>.Instance.GetAllQuestInfoMap().Values;
            foreach (var questInfo in questGameData) {
                var isChange = false;
                for (int i = 0; i < questInfo.EntityInfoList.Count; i++) {
                    var entityInfo = questInfo.EntityInfoList[i];
                    // Breaks right after the change, since continuing to enumerate a modified
                    // dictionary would throw.
                    foreach (var kvp in entityInfo.mEntityDataWeightMap) {
                        if (kvp.Key == srcID) {
                            entityInfo.mEntityDataWeightMap[targetID] = kvp.Value;
                            entityInfo.mEntityDataWeightMap.Remove(srcID);
                            isChange = true;
                            break;
                        }
                    }
                }

                if (isChange) {
                    SingletonMonoBehaviour<RandomQuestModel>.Instance.SaveQuestInfo(questInfo.ID);
                }
            }

            var isChange1 = false;

            // Each of the four argument kinds is replaced; a single save follows if any changed.
            if (SingletonMonoBehaviour<TriggerModel>.Instance.ReplaceTriggerProperty(FunctionArgType.MapEntityData, srcID, targetID))
                isChange1 = true;
            if (SingletonMonoBehaviour<TriggerModel>.Instance.ReplaceTriggerProperty(FunctionArgType.CharacterEntity, srcID, targetID))
                isChange1 = true;
            if (SingletonMonoBehaviour<TriggerModel>.Instance.ReplaceTriggerProperty(FunctionArgType.ItemEntity, srcID, targetID))
                isChange1 = true;
            if (SingletonMonoBehaviour<TriggerModel>.Instance.ReplaceTriggerProperty(FunctionArgType.EnvironmentObjEntity, srcID, targetID))
                isChange1 = true;

            if (isChange1) {
                SingletonMonoBehaviour<TriggerModel>.Instance.SaveByEditor();
            }

            mEditorEntityDataDict[targetID] = entityData;

            // The info's editor ID list is created if missing, then the old ID is swapped for the
            // new one.
            if (!mEditorEntityIDsMap.TryGetValue(entityData.InfoID, out var entityDataList)) {
                entityDataList = new List<string>();
                mEditorEntityIDsMap[entityData.InfoID] = entityDataList;
            }

            if (entityDataList.Contains(srcID)) {
                entityDataList.Remove(srcID);
            }

            entityDataList.Add(targetID);

            this.SaveEntityDataByEditor(entityData);
            this.DeleteEntityData(srcID);
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Groups definitions of one type by catalog name, in the order each name first appears; the
    /// search loop ends with i equal to Count when the name is new.
    /// </summary>
    public List<MapEntityEditorCatalog> GetCatalogList(int type)
    {
        List<MapEntityEditorCatalog> catalogList = new List<MapEntityEditorCatalog>();

        foreach (MapEntityInfo entityInfo in this.GetALLMapEntityInfoMap().Values) {
            if ((int)entityInfo.Type == type) {
                string catalog = entityInfo.GetCatalog();
                int i;

                for (i = 0; i < catalogList.Count; i++) {
                    if (catalogList[i].Name.Equals(catalog)) {
                        break;
                    }
                }

                if (catalogList.Count > i) {
                    catalogList[i].EntityInfoIDList.Add(entityInfo.ID);
                }
                else {
                    MapEntityEditorCatalog editorCatalog = new MapEntityEditorCatalog {
                        Name = catalog,
                        EntityInfoIDList = new List<string>()
                    };

                    editorCatalog.EntityInfoIDList.Add(entityInfo.ID);
                    catalogList.Add(editorCatalog);
                }
            }
        }

        return catalogList;
    }


    /// <summary>
    /// Drops item pool entries whose item info no longer exists, removing them by InfoID only after
    /// enumeration ends, and re-saves all definitions if any were found.
    /// </summary>
    public void Validate()
    {
        var isChanged = false;

        foreach (var kv in this.mEntityInfoDict) {
            using (ListPool<string>.Block(out List<string> removeList)) {
                MapEntityInfo entityInfo = kv.Value;

                if (entityInfo.ItemPool != null) {
                    foreach (var randomItemkv in entityInfo.ItemPool) {
                        var randomItem = randomItemkv.Value;
                        if (SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(randomItem.InfoID) == null) {
                            isChanged = true;
                            removeList.Add(randomItem.InfoID);
                        }
                    }
                }

                foreach (var remove in removeList) {
                    entityInfo.ItemPool.Remove(remove);
                    Debug.Log("MapEntityModel-找不到ItemInfoID：" + remove + "，删除该随机物品。");
                }
            }
        }


        if (isChanged) {
            SaveAllInfoByEditor();
        }
    }
    #endregion //Editor
}
