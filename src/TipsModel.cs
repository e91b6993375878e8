/*
 * Tracks the warnings shown to the player and keeps them in step with the game state. Init
 * subscribes to the save and load events. LoadGameData fetches the TipInfo table indexed by tip
 * type, and LoadUserData turns on the once-per-second scan in Update. Each scan checks every
 * player character, every building and the farm, clinic and school models. It adds or removes
 * per-id sub-items, then sets or removes each summary tip by its count. SetTip, RemoveTip,
 * AddSubItem and RemoveSubItem keep mTipDataMap and broadcast a Tips event when an entry, amount
 * or sub-item changes.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 负责游戏警告的记录
/// </summary>
public class TipsModel : ModelBase<TipsModel>
{
    private ILogService mLogService;
    public TipsGameData mGameData;
    /// <summary>
    /// Active tips keyed by tip type; an entry exists only while its condition holds, and RemoveTip
    /// drops it together with its sub-items.
    /// </summary>
    private Dictionary<int, TipData> mTipDataMap = new Dictionary<int, TipData>();
    /// <summary>
    /// Seconds accumulated since the last scan.
    /// </summary>
    private float mTime;
    /// <summary>
    /// Set by LoadUserData and cleared by UnloadUserData; Update does nothing while it is false.
    /// </summary>
    private bool flag = false;

    /// <summary>
    /// Stores the log service that LoadGameData uses to report a failed load, and subscribes the
    /// four handlers, so it must run before those events fire.
    /// </summary>
    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Tips";
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener("UnloadUserData", UnloadUserData);
    }

    public void LoadGameData()
    {
        // GetTipInfo, SetTip and GetTipDescByType all read mGameData.TipInfos, so this load must
        // succeed before any tip is set.
        mGameData = Singleton<DataManager>.Instance.Load<TipsGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    public void LoadUserData(int index)
    {
        flag = true;
    }

    public void UnloadUserData()
    {
        flag = false;
    }

    public void Save(int index)
    {
    }

    /// <summary>
    /// The tip type is used directly as an index into TipInfos, so each TipType value must match
    /// its row in the loaded table.
    /// </summary>
    public TipInfo GetTipInfo(int type)
    {
        return mGameData.TipInfos[type];
    }

    /// <summary>
    /// Returns the model's own dictionary, not a copy, so callers see live changes and any edit
    /// they make alters the model.
    /// </summary>
    public Dictionary<int, TipData> GetAllTipMap()
    {
        return mTipDataMap;
    }

    private void Update()
    {
        if (flag == false)
        {
            return;
        }

        mTime += TimeModel.Instance.DeltaTime;
        // Example: frame deltas of 0.4, 0.4 and 0.4 reach 1.2, which is over 1, so the scan runs
        // and mTime resets to 0, dropping the extra 0.2.
        if (mTime > 1)
        {
            mTime = 0;
            List<int> playerChrIDList = CharacterModel.Instance.GetPlayerChrIDList();
            // Each counter tallies the characters in one condition during this pass; the totals
            // later set or clear the matching summary tip.
            int homelessCount = 0;
            int starveCount = 0;
            int tiredCount = 0;
            int badMoodCount = 0;
            int noWorkCount = 0;
            int injuryCount = 0;
            // The comparisons below are strict: with a threshold of 20, a value of 19 counts and a
            // value of 20 does not.
            int hungerThreadhold = CharacterModel.Instance.GetConstantValue("HungerUseUpThreshold");
            int staminaThreshold = CharacterModel.Instance.GetConstantValue("StaminaUseUpThreshold");
            int moodThreshold = CharacterModel.Instance.GetConstantValue("MoodLowThreshold");

            WorkData workData;
            for (int i = 0; i < playerChrIDList.Count; i++)
            {
                int chrID = playerChrIDList[i];
                Character character = CharacterModel.Instance.GetChrByID(chrID);
                workData = SchoolModel.Instance.GetWorkData(chrID);

                // For each condition, AddSubItem registers the character under that tip and
                // RemoveSubItem drops it, so sub-items follow each character's state every second.
                if (HouseModel.Instance.GetHouseByChrID(chrID) == null)
                {
                    homelessCount++;
                    AddSubItem((int) TipType.Homeless, chrID);
                }
                else
                {
                    RemoveSubItem((int) TipType.Homeless, chrID);
                }

                if (character.GetCurrentValue(CharacterPropertyType.Hunger) < hungerThreadhold)
                {
                    starveCount++;
                    AddSubItem((int) TipType.Starve, chrID);
                }
                else
                {
                    RemoveSubItem((int) TipType.Starve, chrID);
                }

                if (character.GetCurrentValue(CharacterPropertyType.Stamina) < staminaThreshold)
                {
                    tiredCount++;
                    AddSubItem((int) TipType.Stamina, chrID);
                }
                else
                {
                    RemoveSubItem((int) TipType.Stamina, chrID);
                }

                if (character.GetCurrentValue(CharacterPropertyType.Mood) < moodThreshold)
                {
                    badMoodCount++;
                    AddSubItem((int) TipType.Mood, chrID);
                }
                else
                {
                    RemoveSubItem((int) TipType.Mood, chrID);
                }

                // workData is read without a null check, so every player character needs work data
                // in SchoolModel.
                if (workData.Schedule == DispatchType.None)
                {
                    noWorkCount++;
                    AddSubItem((int) TipType.NoWork, chrID);
                }
                else
                {
                    RemoveSubItem((int) TipType.NoWork, chrID);
                }

                // A character counts once for injury however many injuries it has, because the
                // loop stops at the first one whose Status is not Recover.
                bool hasInjury = false;
                if (character.InjuryMap != null)
                {
                    foreach (KeyValuePair<string, InjuryData> pair in character.InjuryMap)
                    {
                        if (pair.Value.Status != (int) InjuryStatus.Recover)
                        {
                            hasInjury = true;
                            injuryCount++;
                            break;
                        }
                    }
                }

                if (hasInjury)
                {
                    AddSubItem((int) TipType.Injury, chrID);
                }
                else
                {
                    RemoveSubItem((int) TipType.Injury, chrID);
                }
            }

            // Summary tips are set after the character loop because AddSubItem on a missing tip
            // creates it with Amount 1. For example, with three homeless characters the first call
            // creates the tip, and SetTip here raises Amount to 3 and broadcasts again.
            if (homelessCount > 0)
            {
                SetTip((int) TipType.Homeless, homelessCount);
            }
            else
            {
                RemoveTip((int) TipType.Homeless);
            }

            if (starveCount > 0)
            {
                SetTip((int) TipType.Starve, starveCount);
            }
            else
            {
                RemoveTip((int) TipType.Starve);
            }

            if (tiredCount > 0)
            {
                SetTip((int) TipType.Stamina, tiredCount);
            }
            else
            {
                RemoveTip((int) TipType.Stamina);
            }

            if (badMoodCount > 0)
            {
                SetTip((int) TipType.Mood, badMoodCount);
            }
            else
            {
                RemoveTip((int) TipType.Mood);
            }

            if (noWorkCount > 0)
            {
                SetTip((int) TipType.NoWork, noWorkCount);
            }
            else
            {
                RemoveTip((int) TipType.NoWork);
            }

            if (injuryCount > 0)
            {
                SetTip((int) TipType.Injury, injuryCount);
            }
            else
            {
                RemoveTip((int) TipType.Injury);
            }

            int workerCount = FarmModel.Instance.GetWorkerCount();
            // Pending farm work is reported only when no worker is assigned; with any worker the
            // tip is cleared even if work is pending.
            if (FarmModel.Instance.PendingCount > 0 && workerCount == 0)
            {
                SetTip((int) TipType.FarmPendingCount, FarmModel.Instance.PendingCount);
            }
            else
            {
                RemoveTip((int) TipType.FarmPendingCount);
            }

            if (FarmModel.Instance.StopGrowingCount > 0)
            {
                SetTip((int) TipType.FarmStopGrowing, FarmModel.Instance.StopGrowingCount);
            }
            else
            {
                RemoveTip((int) TipType.FarmStopGrowing);
            }
            
            if (FarmModel.Instance.LackSeed)
            {
                // An Amount of -1 marks a tip with no count, so TipData.ToDesc shows the
                // description without formatting a number into it.
                SetTip((int) TipType.FarmLackSeed, -1);
            }
            else
            {
                RemoveTip((int) TipType.FarmLackSeed);
            }

            if (ClinicModel.Instance.NeedMedicine)
            {
                SetTip((int) TipType.MedicineNotEnough, -1);
            }
            else
            {
                RemoveTip((int) TipType.MedicineNotEnough);
            }

            Dictionary<int, BuildingData> buildingMap = BuildingModel.Instance.GetAllBuildingData();
            int unlivedBuilding = 0;
            int repairBuilding = 0;

            foreach (KeyValuePair<int, BuildingData> pair in buildingMap)
            {
                BuildingData buildingData = pair.Value;
                // Buildings under construction are checked for builders, and finished ones for
                // zero durability.
                if (buildingData.BuildStatus == (int) CityBuildStatus.Building)
                {
                    if (buildingData.ChrList.Count == 0)
                    {
                        unlivedBuilding++;
                        AddSubItem((int) TipType.UnlivedBuilding, buildingData.ID);
                    }
                    else
                    {
                        RemoveSubItem((int) TipType.UnlivedBuilding, buildingData.ID);
                    }
                }
                else
                {
                    if (buildingData.Durability == 0)
                    {
                        repairBuilding++;
                        AddSubItem((int) TipType.Repair, buildingData.ID);
                    }
                    else
                    {
                        RemoveSubItem((int) TipType.Repair, buildingData.ID);
                    }
                }
            }

            if (unlivedBuilding > 0)
            {
                SetTip((int) TipType.UnlivedBuilding, unlivedBuilding);
            }
            else
            {
                RemoveTip((int) TipType.UnlivedBuilding);
            }

            if (repairBuilding > 0)
            {
                SetTip((int) TipType.Repair, repairBuilding);
            }
            else
            {
                RemoveTip((int) TipType.Repair);
            }

            // Unlike the character and building tips, this one tracks no sub-items; only the
            // length of the enrolment list is shown.
            if (SchoolModel.Instance.mUserData.EnrollEntityIDList.Count > 0)
            {
                SetTip((int) TipType.StudentRegistered, SchoolModel.Instance.mUserData.EnrollEntityIDList.Count);
            }
            else
            {
                RemoveTip((int) TipType.StudentRegistered);
            }
        }
    }

    /// <summary>
    /// 记录警告的信息
    /// 警告弹出框更新显示
    /// </summary>
    public void SetTip(int type, int count)
    {
        TipData tipData;
        // A new entry gets a SubItemMap only when its TipInfo has HasSubItem set, and AddSubItem
        // and RemoveSubItem rely on that map existing.
        if (mTipDataMap.TryGetValue(type, out tipData) == false)
        {
            tipData = new TipData()
            {
                Type = type,
                Amount = count
            };
            if (GetTipInfo(type).HasSubItem)
            {
                tipData.SubItemMap = new Dictionary<int, bool>();
            }

            mTipDataMap[type] = tipData;
        }
        else
        {
            // An unchanged count broadcasts nothing, so stable tips are not resent every second.
            // With Amount 2, SetTip(type, 2) returns here, while SetTip(type, 3) updates the
            // amount and broadcasts.
            if (tipData.Amount == count)
            {
                return;
            }
            else
            {
                tipData.Amount = count;
            }
        }

        // A new tip and a changed amount both send Tips.AddTip with the same TipData object, so
        // listeners must treat it as add-or-update.
        EventDispatcher.Broadcast("Tips.AddTip", tipData);
    }

    /// <summary>
    /// Broadcasts only when an entry existed, so calling it every scan for an absent tip sends
    /// nothing.
    /// </summary>
    public void RemoveTip(int type)
    {
        if (mTipDataMap.ContainsKey(type))
        {
            mTipDataMap.Remove(type);
            EventDispatcher.Broadcast("Tips.RemoveTip", type);
        }
    }
    
    /// <summary>
    /// When the tip is missing, this only creates it through SetTip(type, 1) and does not record
    /// id; that id is recorded on the next call for it.
    /// </summary>
    public void AddSubItem(int type, int id)
    {
        TipData tipData;
        if (mTipDataMap.TryGetValue(type, out tipData) == true)
        {
            // Ids already present are skipped, so repeated scans broadcast Tips.AddSubItem only
            // once per id.
            if (tipData.SubItemMap.ContainsKey(id) == false)
            {
                tipData.SubItemMap[id] = true;
                EventDispatcher.Broadcast("Tips.AddSubItem", type, id);
            }
        }
        else
        {
            this.SetTip(type, 1);
        }
    }

    /// <summary>
    /// Does nothing when the tip or the id is absent, so the scan can call it for every unaffected
    /// character without extra events.
    /// </summary>
    public void RemoveSubItem(int type, int id)
    {
        TipData tipData;
        if (mTipDataMap.TryGetValue(type, out tipData) == true)
        {
            if (tipData.SubItemMap.ContainsKey(id))
            {
                tipData.SubItemMap.Remove(id);
                EventDispatcher.Broadcast("Tips.RemoveSubItem", type, id);
            }
        }
    }

    /// <summary>
    /// Resolves the localized text through the tip's DescID; TipData.ToDesc uses this text as its
    /// format string.
    /// </summary>
    public string GetTipDescByType(int type)
    {
        return Singleton<LocalizationManager>.Instance.GetText(mGameData.TipInfos[type].DescID);
    }
}
