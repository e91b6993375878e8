/*
 * Runs the bounty system. Game data and per-bounty definitions are loaded from storage, and on
 * each quarter change new bounties may spawn and expired ones are dropped. A new bounty spawns a
 * target character plus coagents in a map region, stores a BountyData record in the user save, and
 * logs a rumor. Submit takes a head item made from a target, pays the reward and drops the record.
 * Listeners registered in Init drive loading, saving and ticking, and LoadGameData must run before
 * LoadUserData because a fresh save takes its first spawn time from game data.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BountyModel : ModelBase<BountyModel>
{
    /// <summary>
    /// Definitions keyed by bounty ID, filled by LoadBountyInfo or CreateBountyInfo; a failed load
    /// adds no entry.
    /// </summary>
    public Dictionary<string, BountyInfo> mBountyInfoMap = new Dictionary<string, BountyInfo>();
    /// <summary>
    /// IDs that GenerateBounty draws from; only LoadAllBountyInfo adds to it, so definitions made
    /// by CreateBountyInfo are not in it.
    /// </summary>
    public List<string> mBountyInfoIDList = new List<string>();

    private ILogService mLogService;
    public BountyUserData mUserData;
    public BountyGameData mGameData;
    private const string InfoPath = "Bounty/";
    /// <summary>
    /// Only registers listeners; data arrives later through the LoadGameData and LoadUserData
    /// events, and the name set here is the storage key for both.
    /// </summary>
    public void Init(ILogService logService)
    {
        Init();
        mLogService = logService;
        mName = "Bounty";

        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener("Time.OnQuarterChanged", OnQuarterChanged);
    }
    public void LoadGameData()
    {
        mGameData = DataManager.Instance.Load<BountyGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            // The error is only logged, and LoadAllBountyInfo still runs.
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
        LoadAllBountyInfo();
    }
    public void LoadUserData(int index)
    {
        // index is the save slot. For a new save, NextBountyTime reads mGameData, so game data
        // must already be loaded; integer Random.Range excludes its max, so min 10 and max 20 give
        // 10 to 19 quarters ahead.
        mUserData = DataManager.Instance.Load<BountyUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            mUserData = new BountyUserData
            {
                BountyDataMap = new Dictionary<int, BountyData>(),
                NextBountyTime = TimeModel.Instance.TotalQuarters + UnityEngine.Random.Range(mGameData.BountyUpdateIntervalMin, mGameData.BountyUpdateIntervalMax),
            };
        }
    }
    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }
    public void SaveInfo()
    {
        DataManager.Instance.Save(mName, mGameData, DataType.Game);
    }
    public void SaveBountyInfos()
    {
        // Writes every cached definition and its language data; definitions never loaded are not
        // written.
        foreach (var kv in mBountyInfoMap)
        {
            SaveBountyInfo(kv.Key);
        }
    }
    private void OnQuarterChanged()
    {
        // A new batch needs both the scheduled time reached and the live count below the cap; the
        // cap is checked once, before the whole batch.
        if (TimeModel.Instance.TotalQuarters >= mUserData.NextBountyTime && mUserData.BountyDataMap.Count < mGameData.MaxBountyCount)
        {
            // Integer Random.Range excludes its upper bound, so this gives 1 to 4 bounties.
            int newCount = UnityEngine.Random.Range(1, 5);
            mUserData.NextBountyTime = TimeModel.Instance.TotalQuarters + UnityEngine.Random.Range(mGameData.BountyUpdateIntervalMin, mGameData.BountyUpdateIntervalMax);
            for (int i = 0; i < newCount; i++)
            {
                GenerateBounty();
            }

            EventDispatcher.Broadcast("Bounty.UpdateBountyList");
        }

        // Expired IDs are gathered first and removed after the loop, because removing from a
        // Dictionary while enumerating it throws.
        using (ListPool<int>.Block(out List<int> removeBountyIDList))
        {
            foreach (var kv in mUserData.BountyDataMap)
            {
                BountyData bountyData = kv.Value;
                if (TimeModel.Instance.TotalQuarters >= bountyData.EndTime)
                {
                    // false logs the expiry rumor instead of the completion one; RemoveBounty does
                    // not touch the map itself.
                    RemoveBounty(bountyData, false);
                    removeBountyIDList.Add(kv.Key);
                }
            }
            if (removeBountyIDList.Count > 0)
            {
                foreach (var id in removeBountyIDList)
                {
                    mUserData.BountyDataMap.Remove(id);
                }
                EventDispatcher.Broadcast("Bounty.UpdateBountyList");
            }
        }
    }
    public BountyInfo GetBountyInfo(string ID)
    {
        // A cache miss loads from storage; a failed load returns null and is retried on the next
        // call, since nothing was cached.
        if (!mBountyInfoMap.TryGetValue(ID, out BountyInfo bountyInfo))
        {
            bountyInfo = LoadBountyInfo(ID);
        }
        return bountyInfo;
    }
    public void LoadAllBountyInfo()
    {
        // Each subdirectory under Bounty/ names one bounty ID; the pooled list goes back to the
        // pool once it has been read.
        var dirNameList = ListPool<string>.Get();
        DataManager.Instance.GetAllDirName(ref dirNameList, InfoPath, DataType.Game);
        for (int i = 0; i < dirNameList.Count; ++i)
        {
            var bountyID = dirNameList[i];
            LoadBountyInfo(bountyID);
            // The ID is added even when its load returned null.
            mBountyInfoIDList.Add(bountyID);
        }
        ListPool<string>.Recycle(dirNameList);
    }
    public BountyInfo LoadBountyInfo(string ID)
    {
        using (Zstring.Block())
        {
            // Path is Bounty/ID/ID, so ID "Wolf" gives "Bounty/Wolf/Wolf"; SaveBountyInfo writes
            // to the same path.
            Zstring path = InfoPath + ID + "/" + ID;
            var bountyInfo = DataManager.Instance.Load<BountyInfo>(path, DataType.Game);
            if (bountyInfo != null)
            {
                // Localized texts are attached before caching, so the definition's text getters
                // work from the cache.
                var languageData = LocalizationManager.Instance.GetLanguageData(LocalizationType.Bounty, ID);
                bountyInfo.SetLanguageData(languageData);
                mBountyInfoMap[ID] = bountyInfo;
            }
            return bountyInfo;
        }
    }
    public void SaveBountyInfo(string ID)
    {
        // Goes through GetBountyInfo, so an uncached ID is loaded first and then written back.
        var bountyInfo = GetBountyInfo(ID);
        if (bountyInfo != null)
        {
            using (Zstring.Block())
            {
                Zstring path = InfoPath + ID + "/" + ID;
                DataManager.Instance.Save(path, bountyInfo, DataType.Game);
                LocalizationManager.Instance.SaveLanguageData(LocalizationType.Bounty, ID, bountyInfo.GetLanguageData());
            }
        }
    }
    public Dictionary<string, BountyInfo> GetAllBountyInfoMap()
    {
        // Returns the live map, so edits by callers change the model's cache.
        return mBountyInfoMap;
    }

    public BountyData GetBountyData(int ID)
    {
        // A missing ID yields the default value instead of throwing.
        mUserData.BountyDataMap.TryGetValue(ID, out BountyData bountyData);
        return bountyData;
    }

    public BountyData GenerateBounty()
    {
        // A definition is picked at random from the loaded IDs.
        var bountyID = mBountyInfoIDList.GetRandomValue();
        var bountyInfo = GetBountyInfo(bountyID);
        string mapID = string.Empty;
        string regionID = string.Empty;
        // Without fixed positions, the bounty goes to a random spawn map and to one of its spawn
        // regions that InitExclusiveRegionMap has not marked as exclusive.
        if (bountyInfo.PositionMap == null || bountyInfo.PositionMap.Count == 0)
        {
            mapID = mGameData.SpawnMapIDList.GetRandomValue();
            mGameData.ExclusiveRegionMap.TryGetValue(mapID, out var exclusiveRegionMap);
            // This is a copy of the list held in MapModel, so RemoveAt leaves its spawn positions
            // intact.
            var regionIDList = MapModel.Instance.mSpawnPositionMap[mapID].ToList();
            for (int i = regionIDList.Count - 1; i >= 0; --i)
            {
                if (exclusiveRegionMap != null && exclusiveRegionMap.ContainsKey(regionIDList[i]))
                {
                    regionIDList.RemoveAt(i);
                }
            }
            regionID = regionIDList.GetRandomValue();
        }
        else
        {
            // Takes the randID-th entry by counting down during enumeration: with 3 maps and
            // randID 2, the first two are skipped and the third is taken.
            var randID = UnityEngine.Random.Range(0, bountyInfo.PositionMap.Count);
            foreach (var kv in bountyInfo.PositionMap)
            {
                if (randID == 0)
                {
                    mapID = kv.Key;
                    regionID = kv.Value.GetRandomValue();
                    break;
                }
                randID--;
            }
        }
        // MaxLevel + 1 makes the top level reachable, so MinLevel 2 and MaxLevel 4 give 2, 3 or 4.
        var bountyLevel = UnityEngine.Random.Range(bountyInfo.MinLevel, bountyInfo.MaxLevel + 1);
        var target = GenerateBountyEntity(bountyLevel, mapID, regionID, false);
        target.GetTarget<Character>().Desc = bountyInfo.GetEntityDesc();
        // Per-level lists start at MinLevel, so level 3 with MinLevel 2 reads index 1; Submit
        // reads Rewards with the same offset.
        var coagentCount = bountyInfo.CoagentCountList[bountyLevel - bountyInfo.MinLevel];
        if (coagentCount > 0)
        {
            for (int i = 0; i < coagentCount; ++i)
            {
                var coagent = GenerateBountyEntity(bountyLevel, mapID, regionID, true);
                (target as CharacterEntity).Coagents.Add(coagent.ID);
                coagent.GetTarget<Character>().Desc = bountyInfo.GetCoagentDesc();
            }
        }
        var bountyData = new BountyData
        {
            ID = mUserData.NextBountyID++,
            InfoID = bountyID,
            StartTime = TimeModel.Instance.TotalQuarters,
            EndTime = TimeModel.Instance.TotalQuarters + UnityEngine.Random.Range(bountyInfo.DurationMin, bountyInfo.DurationMax),
            MapID = mapID,
            RegionID = regionID,
            TargetEntityID = target.ID,
            TargetChrID = target.TargetID,
            TargetName = target.GetName(),
            Level = bountyLevel,
            IsTrace = false,
        };
        // Added after the entities exist, so TargetEntityID and TargetChrID point at spawned data.
        mUserData.BountyDataMap.Add(bountyData.ID, bountyData);

        using (Zstring.Block())
        {
            Zstring rumor = Zstring.Format(LocalizationManager.Instance.GetText(ConstText.NewBountyMsg), bountyData.TargetName);
            RecordModel.Instance.AddRecord(RecordType.Rumor, rumor, "");
        }

        return bountyData;
    }
    private MapEntityData GenerateBountyEntity(int bountyLevel, string mapID, string regionID, bool isCoagent)
    {
        var mapEntityDataList = ListPool<MapEntityData>.Get();
        Character character;
        // Clothing is drawn from the first cloth list.
        var clothID = CharacterModel.Instance.mGameData.ClothList[0].GetRandomValue();
        if (!isCoagent)
        {
            // Level indexes the preset arrays directly, without the MinLevel offset used by the
            // per-definition lists.
            character = CharacterModel.Instance.CreateRandomCharacter(mGameData.BountyEntityPresets[bountyLevel],
                                                        mGameData.BountyEntityTemplateID, 0, UnityEngine.Random.Range(0, 5), clothID);
        }
        else
        {
            character = CharacterModel.Instance.CreateRandomCharacter(mGameData.BountyCoagentPresets[bountyLevel],
                                                        mGameData.BountyCoagentTemplateID, 0, UnityEngine.Random.Range(0, 5), clothID);
        }
        // Asks for one entity for the new character in the pooled list and takes that single
        // element.
        MapEntityModel.Instance.CreateEntityData(character.InfoID, 1, mapEntityDataList, character.ID);
        var targetEntity = mapEntityDataList[0];
        MapModel.Instance.MoveEntity(mapID, regionID, targetEntity);

        // The list goes back to the pool only after its element has been read; the entity itself
        // is kept.
        ListPool<MapEntityData>.Recycle(mapEntityDataList);

        // Tells the player when the spawn lands in their current region.
        if (MapModel.Instance.IsPlayerPosition(mapID, regionID))
        {
            EventDispatcher.Broadcast("Map.AddMessage", "",
                               LocalizationManager.Instance.GetCharacterMoveDesc(character));
        }
        return targetEntity;
    }
    public string GetLevelText(int level)
    {
        // level indexes LevelTextID directly.
        var textID = mGameData.LevelTextID[level];
        return LocalizationManager.Instance.GetText(textID);
    }
    public bool Submit(MapEntityData submitEntityData, ItemData itemData)
    {
        bool isFinished = false;
        // Only a head made from a character counts, and only when it is handed to the entity set
        // as the turn-in point; anything else returns false and changes nothing.
        if (submitEntityData.InfoID.Equals(mGameData.SubmitEntityInfoID) && itemData.SelfMadeData != null
         && itemData.SelfMadeData.Type == SelfMadeType.Head)
        {
            // -1 means no bounty matched.
            int removeID = -1;
            foreach (var kv in mUserData.BountyDataMap)
            {
                BountyData bountyData = kv.Value;
                // Only the first bounty whose target is the head's source character is paid; any
                // others for the same character stay.
                if (itemData.SelfMadeData.PartOfChrID == bountyData.TargetChrID)
                {
                    using (Zstring.Block())
                    {
                        // 提交目标头颅
                        ItemModel.Instance.ConsumeBackpackItemByDataID(itemData.ID, 1, true);
                        Character mainChr = CharacterModel.Instance.GetLeader();
                        Character entityChr = submitEntityData.GetTarget<Character>();
                        Zstring desc = LocalizationManager.Instance.GetText(ConstText.FinishBountyDesc);
                        desc = desc.ReplaceParam("ENTITY", entityChr.GetName());
                        desc = desc.ReplaceParam("RESPECT", LocalizationManager.Instance.GetRespectAppellation(entityChr, mainChr));
                        EventDispatcher.Broadcast("Map.AddMessage", "", desc.ToString());

                        // 发放奖励
                        BountyInfo bountyInfo = GetBountyInfo(bountyData.InfoID);
                        // The reward tier is chosen by the level's offset from MinLevel, as for
                        // coagent counts.
                        BountyReward bountyReward = bountyInfo.Rewards[bountyData.Level - bountyInfo.MinLevel];
                        ItemModel.Instance.AddMoney(bountyReward.Money);
                        SchoolModel.Instance.ChangePrestige(bountyReward.Prestige, true);
                        mUserData.Contribution += bountyReward.Contribution;
                        using (Zstring.Block())
                        {
                            Zstring contribution = Zstring.Format(LocalizationManager.Instance.GetText(ConstText.AddContributionDesc), bountyReward.Contribution);
                            RecordModel.Instance.AddRecord(RecordType.System, contribution, "");
                        }

                        // true logs the completion rumor, which names the school and the leader.
                        RemoveBounty(bountyData, true);
                    }
                    // Removal waits until after the loop because the map is being enumerated; the
                    // break ends enumeration right after this.
                    removeID = kv.Key;
                    isFinished = true;
                    break;
                }
            }
            if (removeID != -1)
            {
                mUserData.BountyDataMap.Remove(removeID);
            }
        }
        return isFinished;
    }
    public void RemoveBounty(BountyData bounty, bool finished)
    {
        // Only logs a rumor and tells the trace log to drop the entry; callers remove the record
        // from BountyDataMap.
        if (!finished)
        {
            using (Zstring.Block())
            {
                // 移除悬赏
                Zstring rumor = Zstring.Format(LocalizationManager.Instance.GetText(ConstText.EndBountyMsg), bounty.TargetName);
                RecordModel.Instance.AddRecord(RecordType.Rumor, rumor, "");
            }
        }
        else
        {
            using (Zstring.Block())
            {
                Character mainChr = CharacterModel.Instance.GetLeader();            
                Zstring rumor = Zstring.Format(LocalizationManager.Instance.GetText(ConstText.BountyFinish), SchoolModel.Instance.mUserData.SchoolName, 
                mainChr.GetName(), bounty.TargetName);
                RecordModel.Instance.AddRecord(RecordType.Rumor, rumor, "");
            }
        }
        EventDispatcher.Broadcast("TraceLog.RemoveBountyLog", bounty.ID);
    }
    public BountyInfo CreateBountyInfo(string bountyID)
    {
        // Returns null when the ID already exists and leaves the existing definition untouched.
        if (!mBountyInfoMap.ContainsKey(bountyID))
        {
            var bounty = new BountyInfo
            {
                ID = bountyID,
                DurationMin = 8 * 24,
                DurationMax = 8 * 36,
                Rewards = new List<BountyReward>(),
                CoagentCountList = new List<int>()
            };
            var localization = new LanguageData
            {
                Type = (int)LocalizationType.Bounty,
                ID = bountyID,
                Map = new Dictionary<string, string>()
            };
            // Placeholder texts under the keys Desc, EntityDesc and CoagentDesc.
            localization.SetText("Desc", "悬赏描述");
            localization.SetText("EntityDesc", "目标描述");
            localization.SetText("CoagentDesc", "帮手描述");
            bounty.SetLanguageData(localization);
            // Only cached: it is persisted when SaveBountyInfo runs and is not added to
            // mBountyInfoIDList.
            mBountyInfoMap[bountyID] = bounty;
            return bounty;
        }
        return null;
    }

    /// <summary>
    /// Marks each map region that holds an editor-placed character of the government alliance, so
    /// random spawns skip it, then writes game data.
    /// </summary>
    public void InitExclusiveRegionMap()
    {
        foreach (var kv in MapEntityModel.Instance.mEditorEntityDataDict)
        {
            MapEntityData entityData = kv.Value;
            if (entityData.GetEntityType() == MapEntityType.Character)
            {
                var entityInfo = MapEntityModel.Instance.GetEntityInfo(entityData.InfoID);
                if (CharacterModel.Instance.GetChrInfoByID(entityInfo.TargetID).AllianceID == AllianceModel.Instance.mGameData.GovernmentID)
                {
                    // The inner region map for a location is created on first use.
                    if (!mGameData.ExclusiveRegionMap.TryGetValue(entityData.LocationID, out var regionDict))
                    {
                        regionDict = new Dictionary<string, bool>();
                        mGameData.ExclusiveRegionMap[entityData.LocationID] = regionDict;
                    }
                    regionDict[entityData.RegionID] = true;
                }
            }
        }
        SaveInfo();
    }
}
