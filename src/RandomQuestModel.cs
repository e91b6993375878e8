/*
 * Loads random-quest templates from game data files, keeps a save's live quests, makes new quests
 * on day changes and advances them as the player interacts with their entities. LoadGameData must
 * run before LoadUserData, because the default user data draws its first generation interval from
 * mGameData. Live quests sit in QuestDataMap by ID, and EntityQuestMap maps each quest entity back
 * to one quest ID; RemoveQuest clears both. TryInteraction checks the current stage, and
 * FinishStage pays out and picks the next stage. The editor region creates, copies, renames and
 * saves templates in mQuestInfoMap.
 */
using System.Collections.Generic;

/// <summary>
/// Random quests: templates (edited in PanelEditorRandomQuest) from which quests are generated now
/// and then, each tied to entities on the map; interacting with them in the way a stage asks
/// advances the quest and pays its rewards.
/// </summary>
public class RandomQuestModel : ModelBase<RandomQuestModel>
{
    public RandomQuestGameData mGameData;
    public RandomQuestUserData mUserData;
    /// <summary>
    /// Templates keyed by their file name under InfoDir, filled by Revert and the editor methods.
    /// </summary>
    private Dictionary<string, RandomQuestInfo> mQuestInfoMap = new Dictionary<string, RandomQuestInfo>();
    private ILogService mLogService;

    private const string InfoDir = "RandomQuest/RandomQuestInfo/";

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "RandomQuest/RandomQuest";
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("Time.OnDayChanged", OnDayChanged);
    }

    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<RandomQuestGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            // On failure Revert is skipped, so the template map keeps whatever it held before.
            mLogService.LogError(mName + "Model 游戏数据加载失败");
            return;
        }
        Revert();
    }

    public void LoadUserData(int index)
    {
        // Integer Range excludes its maximum, so the +1 makes the upper bound reachable: Min 3 and
        // Max 5 give 3, 4 or 5.
        mUserData = Singleton<DataManager>.Instance.Load<RandomQuestUserData>(mName, DataType.User, index) ?? new RandomQuestUserData
        {
            QuestDataMap = new Dictionary<int, RandomQuestData>(),
            TriggerQuestMap = new Dictionary<int, int>(),
            EntityQuestMap = new Dictionary<string, int>(),
            NextGenInterval = UnityEngine.Random.Range(mGameData.QuestGenIntervalMin, mGameData.QuestGenIntervalMax + 1)
        };
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    public RandomQuestInfo GetQuestInfo(string questID)
    {
        mQuestInfoMap.TryGetValue(questID, out var info);
        return info;
    }

    public Dictionary<string, RandomQuestInfo> GetAllQuestInfoMap()
    {
        return mQuestInfoMap;
    }

    public Dictionary<int, RandomQuestData> GetAllQuestDataMap()
    {
        return mUserData.QuestDataMap;
    }

    /// <summary>
    /// Quests run out after their days; new ones come every few days, up to the maximum.
    /// </summary>
    private void OnDayChanged()
    {
        // Expired quests are gathered first and removed afterwards, because RemoveQuest changes
        // QuestDataMap, and changing it while it is being enumerated would throw.
        using (ListPool<RandomQuestData>.Block(out var expiredList))
        {
            foreach (var questData in mUserData.QuestDataMap.Values)
            {
                // Every quest loses a day on each change, so a quest with LifeTime 1 ends on the
                // next day change.
                if (--questData.LifeTime <= 0)
                    expiredList.Add(questData);
            }
            foreach (var questData in expiredList)
                RemoveQuest(questData);
        }
        // The interval restarts even when the quest cap blocks generation, so that day is skipped
        // rather than retried.
        if (--mUserData.NextGenInterval <= 0)
        {
            mUserData.NextGenInterval = UnityEngine.Random.Range(mGameData.QuestGenIntervalMin, mGameData.QuestGenIntervalMax + 1);
            if (mUserData.QuestDataMap.Count < mGameData.MaxQuestAmount)
                GenerateQuestData();
        }
    }

    /// <summary>
    /// Makes a quest from a template picked by weight: finds or creates its entities, picks its
    /// regions and places its items. Null when a template's entities can't be found.
    /// </summary>
    public RandomQuestData GenerateQuestData()
    {
        var weightMap = new Dictionary<string, int>();
        foreach (var kv in mQuestInfoMap)
            weightMap[kv.Key] = kv.Value.Weight;
        var info = GetQuestInfo(PickByWeight(weightMap));
        if (info == null)
            return null;
        // The ID is taken from NextQuestID but only advanced at the end, so a generation that
        // returns null uses up no ID.
        var questData = new RandomQuestData { ID = mUserData.NextQuestID, InfoID = info.ID, LifeTime = UnityEngine.Random.Range(info.DurationMin, info.DurationMax + 1) };
        var mapModel = MapModel.Instance;
        var entityModel = MapEntityModel.Instance;
        foreach (var mapRegion in info.MapRegionList)
        {
            // Random regions are chosen by weight now. Entity regions get a null placeholder,
            // filled after the entities exist, which keeps the indexes aligned with
            // info.MapRegionList.
            var region = mapRegion.Type == RandomQuestMapRegionType.Random ? mapRegion.MapRegionWeightList[PickIndex(mapRegion.MapRegionWeightList)] : null;
            questData.MapRegionList.Add(region);
        }
        foreach (var entityInfo in info.EntityInfoList)
        {
            MapEntityData entityData = null;
            switch (entityInfo.Type)
            {
                case RandomQuestEntityType.RandomIdleMan:
                    using (ListPool<MapEntityData>.Block(out var candidates))
                    {
                        foreach (var data in entityModel.GetAllEntityDataMap().Values)
                        {
                            // A candidate must be in the normal state, not already linked to a
                            // quest, and of an idle-man entity info.
                            if (data.State == EntityState.Normal && !mUserData.EntityQuestMap.ContainsKey(data.ID)
                                && entityModel.GetEntityInfo(data.InfoID).CheckAttributes(EntityAttributes.IdleMan))
                                candidates.Add(data);
                        }
                        if (candidates.Count > 0)
                            entityData = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                    }
                    break;
                case RandomQuestEntityType.EntityInfo:
                    using (ListPool<MapEntityData>.Block(out var created))
                    {
                        entityModel.CreateEntityData(PickByWeight(entityInfo.mEntityInfoWeightMap), 1, created);
                        entityData = created[0];
                        // An index past the resolved regions, or a null placeholder, falls back to
                        // a random spawn position on the start map.
                        var region = entityInfo.MapRegionIdx < questData.MapRegionList.Count ? questData.MapRegionList[entityInfo.MapRegionIdx] : null;
                        if (region == null)
                        {
                            string mapID = mapModel.mGameData.StartLocationID;
                            region = new MapRegion { MapID = mapID, RegionID = mapModel.mSpawnPositionMap[mapID][UnityEngine.Random.Range(0, mapModel.mSpawnPositionMap[mapID].Count)] };
                        }
                        mapModel.MoveEntity(region.MapID, region.RegionID, entityData);
                    }
                    break;
                case RandomQuestEntityType.EntityData:
                    entityData = entityModel.GetEntityData(PickByWeight(entityInfo.mEntityDataWeightMap));
                    break;
            }
            // One missing entity aborts the quest. Entities created for earlier entries stay where
            // they were moved, but nothing is added to the user data.
            if (entityData == null)
                return null;
            questData.EntityIDList.Add(entityData.ID);
        }
        for (int i = 0; i < info.MapRegionList.Count; i++)
        {
            if (info.MapRegionList[i].Type == RandomQuestMapRegionType.Entity)
            {
                // Runs after all entities are resolved, and copies the current location of the
                // quest entity at EntityIdx.
                var entityData = entityModel.GetEntityData(questData.EntityIDList[info.MapRegionList[i].EntityIdx]);
                questData.MapRegionList[i] = new MapRegion { MapID = entityData.LocationID, RegionID = entityData.RegionID };
            }
        }
        // Items come last because map-region placement reads the resolved regions. ItemList
        // follows RandomItemList order, so a stage's ItemIdx and RewardItemIdx index it directly.
        foreach (var itemInfo in info.RandomItemList)
            questData.ItemList.Add(GenerateItem(itemInfo, questData));

        mUserData.NextQuestID++;
        mUserData.QuestDataMap.Add(questData.ID, questData);
        foreach (var entityID in questData.EntityIDList)
            mUserData.EntityQuestMap[entityID] = questData.ID;
        if (info.CheckAttributes(RandomQuestAttribute.Message))
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", ReplaceEntityName(info.GetGenDesc(), questData));
        EventDispatcher.Broadcast(Events.RandomQuest.QuestListChanged);
        return questData;
    }

    /// <summary>
    /// Makes the item and puts it into an entity's backpack or on the map.
    /// </summary>
    private RandomQuestItemData GenerateItem(RandomQuestItemInfo itemInfo, RandomQuestData questData)
    {
        // The amount is inclusive of MaxAmount, as with the durations.
        string itemInfoID = PickByWeight(itemInfo.ItemWeightMap);
        int amount = UnityEngine.Random.Range(itemInfo.MinAmount, itemInfo.MaxAmount + 1);
        using (ListPool<ItemData>.Block(out var itemList))
        {
            ItemModel.Instance.GenerateItemDataFromInfo(itemInfoID, itemList, amount);
            // Only the first generated item data is kept, and its ID is what the quest records.
            var itemData = itemList[0];
            if (itemInfo.PlaceType == RandomQuestItemPlaceType.EntityBackpack)
            {
                MapEntityModel.Instance.GetEntityData(questData.EntityIDList[itemInfo.PlaceEntityIdx]).GetBackpackList().Add(itemData.ID);
            }
            else if (itemInfo.PlaceType == RandomQuestItemPlaceType.MapRegion)
            {
                var region = questData.MapRegionList[itemInfo.PlaceMapRegionIdx];
                using (ListPool<MapEntityData>.Block(out var entityList))
                {
                    // The item is wrapped in a new map entity that refers to the item data ID, and
                    // that entity is moved into the region. Other place types leave the item
                    // unplaced but still recorded.
                    MapEntityModel.Instance.CreateEntityData(itemInfoID, amount, entityList, itemData.ID);
                    MapModel.Instance.MoveEntity(region.MapID, region.RegionID, entityList[0]);
                }
            }
            return new RandomQuestItemData { ItemInfoID = itemInfoID, ItemDataID = itemData.ID, Amount = amount };
        }
    }

    /// <summary>
    /// The player does something to an entity: if the entity's quest waits for this at its
    /// current stage, the stage is done. True when a quest took the interaction.
    /// </summary>
    public bool TryInteraction(RandomQuestInteractionType type, string entityID, ItemData itemData = null)
    {
        // False for entities that belong to no quest, so the caller can handle the interaction
        // another way.
        if (!mUserData.EntityQuestMap.TryGetValue(entityID, out var questID))
            return false;
        var questData = mUserData.QuestDataMap[questID];
        var info = GetQuestInfo(questData.InfoID);
        var stage = info.QuestStages[questData.Stage];
        // Both the interaction type and the entity at the stage's EntityIdx must match; other
        // entities of the same quest are ignored.
        if (stage.InteractionType != type || questData.EntityIDList[stage.EntityIdx] != entityID)
            return false;
        if (type == RandomQuestInteractionType.Give)
        {
            var questItem = questData.ItemList[stage.ItemIdx];
            // Needs the same item info and at least the quest amount. For example, if 3 are needed
            // and 5 are held, 3 are consumed and 2 stay.
            if (itemData == null || itemData.InfoID != questItem.ItemInfoID || itemData.Amount < questItem.Amount)
                return false;
            ItemModel.Instance.ConsumeBackpackItemByDataID(itemData.ID, questItem.Amount, true);
        }
        FinishStage(questData, info, stage);
        return true;
    }

    /// <summary>
    /// Shows the stage's message, pays its rewards and moves on to the stage that follows it; an
    /// end stage (or one nothing follows) ends the quest.
    /// </summary>
    private void FinishStage(RandomQuestData questData, RandomQuestInfo info, RandomQuestStage stage)
    {
        if (stage.MessageList != null && stage.MessageList.Count > 0)
        {
            // Only the first message entry is used, and its text key is picked by weight.
            string text = info.GetStageMsgText(questData.Stage, PickByWeight(stage.MessageList[0].TextWeightMap));
            if (!string.IsNullOrEmpty(text))
                EventDispatcher.Broadcast(EventString.Map_AddMessage, "", ReplaceEntityName(text, questData));
        }
        if (stage.Prestige != 0)
            SchoolModel.Instance.ChangePrestige(stage.Prestige);
        var entityData = MapEntityModel.Instance.GetEntityData(questData.EntityIDList[stage.EntityIdx]);
        // Favor only applies when the stage entity is a character.
        if (stage.Favor != 0 && entityData is CharacterEntity)
            entityData.GetTarget<Character>().ChangeStatRawValue(CharacterPropertyType.Favor, stage.Favor);
        // An out-of-range index, such as the -1 set by AddStage, pays no item reward.
        if (stage.RewardItemIdx >= 0 && stage.RewardItemIdx < questData.ItemList.Count)
        {
            var reward = questData.ItemList[stage.RewardItemIdx];
            ItemModel.Instance.TryAddBackpackItem(ItemModel.Instance.GetItemDataByID(reward.ItemDataID), reward.Amount, false);
        }
        if (stage.FinishTriggerIdx >= 0 && stage.FinishTriggerIdx < info.TriggerList.Count)
        {
            // The context comes from a pool and is recycled once the trigger has run.
            Context context = ContextModel.Instance.GetContext();
            context.SetObjectArg(ContextArgType.TriggerMapEntity, entityData);
            context.SetObjectArg(ContextArgType.TriggerRandomQuest, questData);
            TriggerModel.Instance.ExecuteIgnoreEvent(info.TriggerList[stage.FinishTriggerIdx].TriggerID, false, context);
            ContextModel.Instance.Recycle(context);
        }
        // A repeating stage keeps its index, so the same interaction can finish it again.
        if (stage.Repeat)
            return;
        // The next stage is the first other stage whose PreStage is the current index. With stages
        // made by AddStage (PreStage -1, 0, 1), finishing stage 0 moves to 1, and the last stage
        // finds none, so the quest ends.
        int next = stage.EndStage ? -1 : info.QuestStages.FindIndex(s => s != stage && s.PreStage == questData.Stage);
        if (next < 0)
            RemoveQuest(questData);
        else
            questData.Stage = next;
    }

    /// <summary>
    /// Moves a quest to a stage; -1 ends it.
    /// </summary>
    public void SetQuestStage(RandomQuestData questData, int stage)
    {
        if (stage < 0)
            RemoveQuest(questData);
        else
            questData.Stage = stage;
    }

    private void RemoveQuest(RandomQuestData questData)
    {
        // Only the quest and its entity links go; the entities themselves stay on the map.
        mUserData.QuestDataMap.Remove(questData.ID);
        foreach (var entityID in questData.EntityIDList)
            mUserData.EntityQuestMap.Remove(entityID);
        EventDispatcher.Broadcast(Events.RandomQuest.QuestListChanged);
    }

    /// <summary>
    /// A quest loses its entity: the quest is over.
    /// </summary>
    public void OnEntityDestructed(string entityID)
    {
        // The null check covers calls made before any user data is loaded.
        if (mUserData != null && mUserData.EntityQuestMap.TryGetValue(entityID, out var questID))
            RemoveQuest(mUserData.QuestDataMap[questID]);
    }

    /// <summary>
    /// A well-informed entity tells what the quest is about, and where its entity is.
    /// </summary>
    public void ShowAskDesc(MapEntityData wellInformedEntity, RandomQuestData questData)
    {
        var info = GetQuestInfo(questData.InfoID);
        string text = ReplaceEntityName(info.GetAskDesc(), questData);
        // The first entity is the quest's subject, both for the ENTITY name and for the position
        // hint.
        var target = MapEntityModel.Instance.GetEntityData(questData.EntityIDList[0]);
        if (info.EntityInfoList[0].AskPos && target != null)
        {
            var mapInfo = MapModel.Instance.GetMapInfo(target.LocationID);
            // The map name and the region name are appended straight after the ask text.
            text += mapInfo.GetName() + mapInfo.RegionDataDict[target.RegionID].GetName();
        }
        EventDispatcher.Broadcast(EventString.Map_AddMessage, "", text.ReplaceParam("PLAYER", wellInformedEntity.GetName()));
    }

    private string ReplaceEntityName(string text, RandomQuestData questData)
    {
        return text.ReplaceParam("ENTITY", MapEntityModel.Instance.GetEntityName(questData.EntityIDList[0]));
    }

    private static string PickByWeight(Dictionary<string, int> weightMap)
    {
        int total = 0;
        foreach (var weight in weightMap.Values)
            total += weight;
        // Each key owns a slice of the roll. With a=2 and b=3 the total is 5: rolls 0–1 give a and
        // 2–4 give b. An empty map or all-zero weights give null, and which key owns which slice
        // follows dictionary order.
        int roll = UnityEngine.Random.Range(0, total);
        foreach (var kv in weightMap)
        {
            roll -= kv.Value;
            if (roll < 0)
                return kv.Key;
        }
        return null;
    }

    private static int PickIndex(List<MapRegion> regionList)
    {
        // The index strings are keys, so PickByWeight can be reused and its result parsed back.
        var weightMap = new Dictionary<string, int>();
        for (int i = 0; i < regionList.Count; i++)
            weightMap[i.ToString()] = regionList[i].Weight;
        return int.Parse(PickByWeight(weightMap));
    }

    #region Editor
    /// <summary>
    /// Reloads every template from its file, dropping unsaved edits.
    /// </summary>
    public void Revert()
    {
        // Clears everything first, so templates made or changed in the editor and not yet saved
        // are lost.
        mQuestInfoMap.Clear();
        using (ListPool<string>.Block(out var idList))
        {
            Singleton<DataManager>.Instance.GetAllFileName(ref idList, InfoDir, DataType.Game);
            foreach (var id in idList)
            {
                var info = Singleton<DataManager>.Instance.Load<RandomQuestInfo>(InfoDir + id, DataType.Game);
                info.SetLanguageData(Singleton<LocalizationManager>.Instance.LoadLanguageData((int)LocalizationType.RandomQuest, id));
                mQuestInfoMap[id] = info;
            }
        }
    }

    public RandomQuestInfo CreateQuestInfo(string questID)
    {
        if (mQuestInfoMap.ContainsKey(questID))
            return null;
        var info = new RandomQuestInfo
        {
            ID = questID, Name = questID, Weight = 1, DurationMin = 1, DurationMax = 1,
            QuestStages = new List<RandomQuestStage>(), EntityInfoList = new List<RandomQuestEntityInfo>(),
            MapRegionList = new List<RandomQuestMapRegion>(), RandomItemList = new List<RandomQuestItemInfo>(),
            TriggerList = new List<RandomQuestTriggerInfo>()
        };
        // New templates start with empty AskDesc and GenDesc texts, and they exist only in memory
        // until SaveQuestInfo.
        var languageData = new LanguageData { ID = questID, Type = (int)LocalizationType.RandomQuest, Map = new Dictionary<string, string>(), ChildMap = new Dictionary<string, LanguageData>() };
        languageData.SetText("AskDesc", string.Empty);
        languageData.SetText("GenDesc", string.Empty);
        info.SetLanguageData(languageData);
        mQuestInfoMap.Add(questID, info);
        return info;
    }

    /// <summary>
    /// A deep copy (through the data format) under the new ID; null if the ID is empty or taken.
    /// </summary>
    public RandomQuestInfo DuplicateQuestInfo(RandomQuestInfo info, string newID)
    {
        if (string.IsNullOrEmpty(newID) || mQuestInfoMap.ContainsKey(newID))
            return null;
        var serializer = new JsonSerializeService();
        // A serialize–deserialize round trip gives a copy that shares no objects, so edits to it
        // leave the source alone.
        var copy = serializer.Deserialize<RandomQuestInfo>(serializer.Serialize(info));
        var languageData = serializer.Deserialize<LanguageData>(serializer.Serialize(info.GetLanguageData()));
        copy.ID = newID;
        languageData.ID = newID;
        copy.SetLanguageData(languageData);
        mQuestInfoMap.Add(newID, copy);
        return copy;
    }

    public bool SetQuestID(string oldID, string newID)
    {
        // Fails when the new ID is empty or taken, or when the old ID is unknown.
        if (string.IsNullOrEmpty(newID) || mQuestInfoMap.ContainsKey(newID) || !mQuestInfoMap.TryGetValue(oldID, out var info))
            return false;
        mQuestInfoMap.Remove(oldID);
        info.ID = newID;
        info.GetLanguageData().ID = newID;
        mQuestInfoMap[newID] = info;
        // Unlike the other edits, a rename takes effect on disk at once: the old file is deleted
        // and the new one is saved.
        Singleton<DataManager>.Instance.DeleteData(InfoDir + oldID, DataType.Game);
        SaveQuestInfo(newID);
        return true;
    }

    public void SaveQuestInfo(string questID)
    {
        var info = GetQuestInfo(questID);
        Singleton<DataManager>.Instance.Save(InfoDir + questID, info, DataType.Game);
        // The template and its localized text are both saved under the quest ID.
        Singleton<LocalizationManager>.Instance.SaveLanguageData((int)LocalizationType.RandomQuest, questID, info.GetLanguageData());
    }

    public void SaveInfo()
    {
        // Also writes the shared game data, then every template.
        Singleton<DataManager>.Instance.Save(mName, mGameData, DataType.Game);
        foreach (var questID in mQuestInfoMap.Keys)
            SaveQuestInfo(questID);
    }

    public void AddStage(RandomQuestInfo info)
    {
        // PreStage is the previous last index, so new stages chain in order and the first one gets
        // -1. A -1 index means none.
        info.QuestStages.Add(new RandomQuestStage
        {
            Name = string.Empty, PreStage = info.QuestStages.Count - 1, EventTriggerIdx = -1, FinishTriggerIdx = -1,
            DynamicTriggerIdx = -1, ItemIdx = -1, RewardItemIdx = -1, MessageList = new List<RandomStageMessage>()
        });
        string stageID = (info.QuestStages.Count - 1).ToString();
        // Each stage's texts live in a language child keyed by the stage index as a string.
        info.GetLanguageData().ChildMap[stageID] = new LanguageData { ID = stageID, Type = (int)LocalizationType.RandomQuest, Map = new Dictionary<string, string>(), ChildMap = new Dictionary<string, LanguageData>() };
    }

    public void AddRandomItem(RandomQuestInfo info)
    {
        info.RandomItemList.Add(new RandomQuestItemInfo { ItemWeightMap = new Dictionary<string, int>(), MinAmount = 1, MaxAmount = 1 });
    }

    public void AddMapRegion(RandomQuestInfo info)
    {
        info.MapRegionList.Add(new RandomQuestMapRegion { Type = RandomQuestMapRegionType.Random, MapRegionWeightList = new List<MapRegion>() });
    }
    #endregion
}
