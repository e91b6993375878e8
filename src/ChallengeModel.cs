/*
 * Runs a timed challenger event driven by quarter ticks of the game clock. Init subscribes to the
 * save, load and quarter events. On each tick, OnQuarterChanged either ends a challenge whose time
 * is up or, once NextQuestTime is reached, spawns a challenger entity in the configured start
 * region. A challenge is settled by OnBattleEnd (win, loss or halt) or by EndChallenge on timeout,
 * and each of these clears EntityID. mUserData holds the per-save state, where an EndTime of -1
 * means no timer is running. mGameData holds the shared tables, which must be loaded before a
 * challenger is created.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeModel : ModelBase<ChallengeModel>, IBattleEnd
{
    /// <summary>
    /// Save slot passed to LoadUserData. It stays -1 until user data has been loaded.
    /// </summary>
    private int mArchieveIndex = -1;
    private ILogService mLogService;
    public ChallengeUserData mUserData;
    public ChallengeGameData mGameData;
    /// <summary>
    /// Only registers handlers and loads nothing, so the LoadGameData and LoadUserData events must
    /// fire before a quarter tick reaches OnQuarterChanged.
    /// </summary>
    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Challenge";
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("Time.OnQuarterChanged", OnQuarterChanged);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
    }

    public void LoadGameData()
    {
        // A failed load is only logged, and mGameData stays null.
        mGameData = Singleton<DataManager>.Instance.Load<ChallengeGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    public void LoadUserData(int index)
    {
        mArchieveIndex = index;
        mUserData = Singleton<DataManager>.Instance.Load<ChallengeUserData>(mName, DataType.User, index);
        // With no saved data for this slot, a fresh state starts: no challenger, no running timer,
        // and the first challenger due 96 quarters after the current total. This reads TimeModel's
        // user data, so that data must already be loaded.
        if (mUserData == null)
        {
            mUserData = new ChallengeUserData()
            {
                QuestLevel = -1,
                EntityID = string.Empty,
                EndTime = -1,
                NextQuestTime = SingletonMonoBehaviour<TimeModel>.Instance.mUserData.TotalQuarters
                    + 96
            };
        }
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }
    public void SaveInfo()
    {
        Singleton<DataManager>.Instance.Save(mName, mGameData, DataType.Game);
    }

    public void CreateChallenger()
    {
        int maxRank = 0;
        // Finds the highest rank among the player's characters. With no characters, maxRank stays
        // 0. That rank becomes the quest level and sets the challenger's skill level.
        foreach (int chrID in SingletonMonoBehaviour<CharacterModel>.Instance.GetPlayerChrIDList())
        {
            int chrRank = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID).GetRank();
            if (chrRank > maxRank)
            {
                maxRank = chrRank;
            }
        }
        // Random.Range with integers leaves out the upper bound, so it can pick any index from 0
        // to Length - 1.
        ChallengerInfo challengerInfo = mGameData.ChallengerInfoTable[Random.Range(0, mGameData.ChallengerInfoTable.Length)];

        mUserData.QuestLevel = maxRank;
        List<MapEntityData> entityDataList = ListPool<MapEntityData>.Get();
        // Asks for one entity and keeps only the first. The list goes back to the pool, but
        // entityData still refers to that element.
        SingletonMonoBehaviour<MapEntityModel>.Instance.CreateEntityData(challengerInfo.EntityInfoID, 1, entityDataList);
        MapEntityData entityData = entityDataList[0];
        ListPool<MapEntityData>.Recycle(entityDataList);

        Character challenger = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(entityData.TargetID);

        // 挑战者武功根据入侵等级赋值
        MartialSkillRankData martialSkillRankData = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillRankData(maxRank);
        challenger.SetAllMartialSkillLevel(martialSkillRankData.MaxLevel);

        // 把挑战者放到学堂所在的地图
        RegionInfo regionInfo = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mGameData.StartLocationID, mGameData.StartRegionID);
        entityData.LocationID = mGameData.StartLocationID;
        entityData.RegionID = mGameData.StartRegionID;
        // Adding the ID to the region's list is what places the challenger on the map. The
        // messages below are shown only when the player is in that region.
        regionInfo.EntityIDList.Add(entityData.ID);
        if (SingletonMonoBehaviour<MapModel>.Instance.IsPlayerPosition(mGameData.StartLocationID, mGameData.StartRegionID))
        {
            string chatText = Singleton<LocalizationManager>.Instance.Format(ConstText.ChallengerCome, challenger.GetName());
            EventDispatcher.Broadcast("Map.AddMessage", "", chatText);
            EventDispatcher.Broadcast("Map.ShowEntity", entityData.ID, true);
        }

        mUserData.EntityID = entityData.ID;
        // Setting EndTime starts the timeout that OnQuarterChanged checks, Duration quarters after
        // creation.
        mUserData.EndTime = SingletonMonoBehaviour<TimeModel>.Instance.mUserData.TotalQuarters + mGameData.Duration;
        // The next challenge is scheduled from now, not from EndTime. With an Interval of 100, the
        // random factor gives 80 to 120, rounded up, so the next challenger is due 80 to 120
        // quarters ahead.
        mUserData.NextQuestTime = SingletonMonoBehaviour<TimeModel>.Instance.mUserData.TotalQuarters + Mathf.CeilToInt(mGameData.Interval * Random.Range(0.8f, 1.2f));

        string nationName = Singleton<LocalizationManager>.Instance.GetText(challengerInfo.NationNameID);
        string locationName = SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(mGameData.StartLocationID).GetName();
        string regionName = regionInfo.GetName();
        string recordText = Singleton<LocalizationManager>.Instance.Format(ConstText.StartChallenge, nationName, locationName, regionName);
        SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.Rumor, recordText);
    }

    public void WinChallenge()
    {
        mUserData.EndTime = -1;
        // QuestLevel indexes the level table directly, so the table needs an entry for every rank
        // CreateChallenger can record.
        ChallengeLevelInfo levelInfo = mGameData.ChallengeLevelInfoTable[mUserData.QuestLevel];
        MapEntityData entityData = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEntityData(mUserData.EntityID);
        string challengerName = entityData.GetName();

        // 挑战者被击败聊天
        string chatText = Singleton<LocalizationManager>.Instance.Format(ConstText.ChallengerFailingChat, challengerName);
        EventDispatcher.Broadcast("Map.AddMessage", "#008080", chatText);

        // 挑战者离开玩家位置聊天
        int itemIndex = Random.Range(0, levelInfo.BonusItemMap.Count);
        foreach (var bonusItem in levelInfo.BonusItemMap)
        {
            if (itemIndex == 0)
            {
                string itemInfoID = bonusItem.Key;
                List<MapEntityData> bonusMapEntityDataList;
                using (ListPool<MapEntityData>.Block(out bonusMapEntityDataList))
                {
                    SingletonMonoBehaviour<MapEntityModel>.Instance.CreateEntityData(itemInfoID, bonusItem.Value, bonusMapEntityDataList);
                    foreach (var mapEntityData in bonusMapEntityDataList)
                    {
                        // Bonus items are moved to the location and region where the challenger
                        // stood when beaten.
                        SingletonMonoBehaviour<MapModel>.Instance.MoveEntity(entityData.LocationID, entityData.RegionID, mapEntityData);
                    }
                }
                using(Zstring.Block())
                {
                    ItemInfo itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(itemInfoID);
                    chatText = Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.ChallengerFailingLeave), challengerName, SingletonMonoBehaviour<ItemModel>.Instance.GetItemNameWithUnitByInfo(itemInfo, bonusItem.Value));
                    EventDispatcher.Broadcast("Map.AddMessage", "", chatText);
                }
                break;
            }
            itemIndex--;
        }

        Character leader = SingletonMonoBehaviour<CharacterModel>.Instance.GetLeader();
        string recordText = Singleton<LocalizationManager>.Instance.Format(ConstText.WinChallenge,
            SingletonMonoBehaviour<SchoolModel>.Instance.mUserData.SchoolName, leader.GetName(), challengerName);
        SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.Rumor, recordText);
        SingletonMonoBehaviour<SchoolModel>.Instance.ChangePrestige(levelInfo.BonusPrestige, true);

        // The entity is destroyed at once and the ID is cleared, so GetChallengerID then returns
        // an empty string.
        SingletonMonoBehaviour<MapEntityModel>.Instance.DestructEntity(mUserData.EntityID);
        mUserData.EntityID = string.Empty;
    }

    public void LoseChallenge()
    {
        mUserData.EndTime = -1;
        string challengerName = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEntityData(mUserData.EntityID).GetName();

        // 挑战者挑战胜利聊天
        string chatText = Singleton<LocalizationManager>.Instance.Format(ConstText.ChallengerWiningChat, challengerName);
        EventDispatcher.Broadcast("Map.AddMessage", "#008080", chatText);

        // 挑战者离开玩家位置聊天
        chatText = Singleton<LocalizationManager>.Instance.Format(ConstText.ChallengerWiningLeave, challengerName);
        EventDispatcher.Broadcast("Map.AddMessage", "", chatText);

        Character leader = SingletonMonoBehaviour<CharacterModel>.Instance.GetLeader();
        string recordText = Singleton<LocalizationManager>.Instance.Format(ConstText.LoseChallenge,
            SingletonMonoBehaviour<SchoolModel>.Instance.mUserData.SchoolName, leader.GetName(), challengerName);
        SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.Rumor, recordText);
        ChallengeLevelInfo levelInfo = mGameData.ChallengeLevelInfoTable[mUserData.QuestLevel];
        // The minus sign applies before the division, so a BonusPrestige of 5 gives -5 / 2 = -2,
        // truncated toward zero. A loss costs about half of what a win grants.
        SingletonMonoBehaviour<SchoolModel>.Instance.ChangePrestige(-levelInfo.BonusPrestige / 2, true);

        SingletonMonoBehaviour<MapEntityModel>.Instance.DestructEntity(mUserData.EntityID);
        mUserData.EntityID = string.Empty;
    }

    /// <summary>
    /// Runs when time runs out. If the entity is already gone, no rumour is recorded, but the ID is
    /// still cleared.
    /// </summary>
    public void EndChallenge()
    {
        mUserData.EndTime = -1;
        MapEntityData entityData = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEntityData(mUserData.EntityID);
        if (entityData != null)
        {
            string challengerName = entityData.GetName();
            // The leave message appears only if the player is in the challenger's region. The
            // rumour is recorded either way.
            if (SingletonMonoBehaviour<MapModel>.Instance.IsPlayerPosition(entityData.LocationID, entityData.RegionID))
            {
                string chatText = Singleton<LocalizationManager>.Instance.Format(ConstText.ChallengerWiningLeave, challengerName);
                EventDispatcher.Broadcast("Map.AddMessage", "", chatText);
            }
            SingletonMonoBehaviour<MapEntityModel>.Instance.DestructEntity(mUserData.EntityID);
            string recordText = Singleton<LocalizationManager>.Instance.Format(ConstText.NobodyAcceptChallenge, challengerName);
            SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.Rumor, recordText);
        }
        mUserData.EntityID = string.Empty;
    }

    public void HaltChallenge()
    {
        // Destruction is queued rather than done at once, and EndTime is left as it was.
        SingletonMonoBehaviour<MapEntityModel>.Instance.AddToDestructionList(mUserData.EntityID);
        mUserData.EntityID = string.Empty;
    }

    /// <summary>
    /// The end of a battle against the challenger: a win or a loss settles the challenge, a
    /// surrender or an escape halts it.
    /// </summary>
    public void OnBattleEnd(BattleResult result)
    {
        switch (result)
        {
            case BattleResult.PlayerWin:
                WinChallenge();
                break;
            case BattleResult.PlayerLose:
                LoseChallenge();
                break;
            default:
                HaltChallenge();
                break;
        }
    }

    public string GetChallengerID()
    {
        return mUserData.EntityID;
    }

    private void OnQuarterChanged()
    {
        // The timeout check comes first and the two branches exclude each other, so one tick never
        // both ends and creates a challenge. An EndTime of -1 falls straight through to the
        // creation check.
        if (mUserData.EndTime != -1 && SingletonMonoBehaviour<TimeModel>.Instance.mUserData.TotalQuarters >= mUserData.EndTime)
        {
            EndChallenge();
        }
        else if (SingletonMonoBehaviour<TimeModel>.Instance.mUserData.TotalQuarters >= mUserData.NextQuestTime)
        {
            // CreateChallenger moves NextQuestTime ahead, so this branch does not fire again on
            // the next tick.
            CreateChallenger();
        }
    }
}
