/*
 * Runs the research (technology) tree. Static game config includes the value and flag definitions,
 * the tree's research ID list, and per-research infos loaded from per-ID folders. Per-save user
 * data holds each research's status and progress, the assigned characters and the current
 * research. Everything is driven by events: LoadGameData has to run before LoadUserData, because
 * loading the user tree walks mGameData.TreeInfo. GameUpdate advances the current research.
 * OnResearchFinish marks it Completed, recomputes the bonuses in NumericDict and BoolDict that
 * GetValue and GetFlag expose, and unlocks dependants. The editing methods change
 * CurSelectResearch and the tree, and SaveInfo writes that config back.
 */
using System.Collections.Generic;
using System.Text;
using Custom;
using UnityEngine;

//科技模块
public class TechnologyModel : ModelBase<TechnologyModel>
{
    public static class Consts
    {
        /// <summary>
        /// Resource paths handed to DataManager; the game-data ones are saved and loaded with index
        /// -1, the user one with the save slot index.
        /// </summary>
        public const string TechConfigFilePath = "Tech";
        public const string TechTreeConfigFilePath = "TechTree";
        public const string UserFilePath = "Technology";
        public const float UIUpdateInterval = 1f;
        public const string TechTreePath = "Tech/TechTree/";
        /// <summary>
        /// A research info lives at ResearchPath + ID + "/" + ID, for example "Tech/Research/R1/R1"
        /// for ID "R1"; LoadResearchInfoByID and SaveResearchInfo both build this path.
        /// </summary>
        public const string ResearchPath = "Tech/Research/";
    }

    /// <summary>
    /// UI element name constants for the technology screens, each with a leading underscore.
    /// </summary>
    public static class UIElement
    {
        public const string TechList = "_TechList";
        public const string TechNameText = "_TechNameText";
        public const string DescText = "_DescText";
        public const string UnlockPanel = "_UnlockPanel";
        public const string CostText = "_CostText";
        public const string ProgressValue = "_ProgressValue";
        public const string StartResearchBtn = "_StartResearchBtn";
        public const string StartUnableBtn = "_StartUnableBtn";
        public const string OnDevelopingPanel = "_OnDevelopingPanel";
        public const string ProgressBar = "_ProgressBar";
        public const string ProgressText = "_ProgressText";
        public const string TotalProgressText = "_TotalProgressText";
        public const string ChrName = "_ChrName";
        public const string CancelBtn = "_CancelBtn";
        public const string CompletedPanel = "_CompletedPanel";
        public const string AddDescPanel = "_AddDescPanel";
        public const string AddDescText = "_AddDescText";
        
        
    }

    /// <summary>
    /// Set by LoadGameData; when the load returns null it becomes a fresh empty TechGameData
    /// instead.
    /// </summary>
    public TechGameData mGameData { get; private set; }
    // 运行时可读写数据
    public TechUserData mUserData;

    /// <summary>
    /// Both flags are only ever set to true in this class; GameUpdate does nothing until
    /// IsUserDataLoadOK is true.
    /// </summary>
    public static bool IsGameDataLoadOK;
    public static bool IsUserDataLoadOK;

    /// <summary>
    /// Keyed by value ID: the default value, the ration and addition summed from completed
    /// researches, and the research data that affect it. Rebuilt by LoadAbilityFromTechProfile.
    /// </summary>
    public Dictionary<string, TechUserNumeric> NumericDict = new Dictionary<string, TechUserNumeric>();
    /// <summary>
    /// Keyed by flag ID: the default, whether any linked research is completed, and the linked
    /// research data.
    /// </summary>
    public Dictionary<string, TechUserBool> BoolDict = new Dictionary<string, TechUserBool>();
    
    public List<string> mResultModules = new List<string>();
    /// <summary>
    /// Filled by SearchValues and SearchFlags, each cleared before its search.
    /// </summary>
    public List<string> mResultValues = new List<string>();
    public List<string> mResultFlags = new List<string>();

    // Game数据
    // Tech/Research/[科技研究ID]/[科技研究ID]
    public Dictionary<string, TechResearchInfo> mResearchInfoMap = new Dictionary<string, TechResearchInfo>();
    /// <summary>
    /// Target of the Add/Remove...IntoResearch editing methods, which dereference it; null until
    /// SelectResearch is called and again after ClearCurTree.
    /// </summary>
    public TechResearchInfo CurSelectResearch = null;
    
    /// <summary>
    /// When set, SaveInfo also saves localization data and then clears it.
    /// </summary>
    private bool mNeedSaveText = false;

    /// <summary>
    /// The model is driven by these broadcasts; Save and LoadUserData receive the save slot index
    /// as their int argument.
    /// </summary>
    public override void Init()
    {
        base.Init();
        mName = "Technology";
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener("GameUpdate", GameUpdate);
        EventDispatcher.AddListener<int>("SaveGame", Save);
    }

    public void LoadGameData()
    {
        // Game config is loaded with index -1 rather than a save slot.
        this.mGameData = DataManager.Instance.Load<TechGameData>(Consts.TechConfigFilePath, DataType.Game, -1);
        if (mGameData == null)
        {
            this.mGameData = new TechGameData();
            Debug.Log("New TechGameConfig");
        }
        else
        {
            // Each subfolder name under ResearchPath is treated as a research ID and preloaded
            // into mResearchInfoMap. When the config file itself is missing this step is skipped,
            // and infos load lazily through GetResearchInfoById.
            var tempList = ListPool<string>.Get();
            tempList.Clear();
            DataManager.Instance.GetAllDirName(ref tempList, Consts.ResearchPath, DataType.Game, -1);
            for (int i = 0; i < tempList.Count; i++)
            {
                string id = tempList[i];
                LoadResearchInfoByID(id);
            }
            ListPool<string>.Recycle(tempList);
        }

        IsGameDataLoadOK = true;
    }

    /// <summary>
    /// Writes all game config: the main file, then every cached research info with its language
    /// data, then localization text if flagged.
    /// </summary>
    public void SaveInfo()
    {
        DataManager.Instance.Save(Consts.TechConfigFilePath, mGameData, DataType.Game, -1);
        SaveModuleInfos();
        SaveResearchInfos();
        
        if (mNeedSaveText)
        {
            LocalizationManager.Instance.Save();
            mNeedSaveText = false;
        }
    }

    public void LoadUserData(int index)
    {
        // Builds mUserData.ResearchDataMap, which LoadAbilityFromTechProfile reads next; the ready
        // flag is set only after both, so GameUpdate cannot run against half-built data.
        LoadUserTechTree(index);

        LoadAbilityFromTechProfile();
        IsUserDataLoadOK = true;
    }


    /// <summary>
    /// Called once per game tick while the clock runs. Research speed is the sum of GetWorkSpeed
    /// for every listed character currently dispatched to Technology. Example: speeds 1.5 and 2
    /// with DeltaGameTime 0.5 add 1.75 to Progress.
    /// </summary>
    private void GameUpdate()
    {
        if (!IsUserDataLoadOK)
        {
            return;
        }

        float deltaTime = TimeModel.Instance.DeltaGameTime;
        // No current research ID gives null here, so nothing advances; the research must also be
        // OnDeveloping.
        TechResearchData tempResearchData = GetResearchDataById(mUserData.CurResearchID);
        if (tempResearchData != null && tempResearchData.status == ResearchStatus.OnDeveloping)
        {
            float tempFinalSpeed = 0;
            foreach (int chrID in mUserData.ResearchChrList)
            {
                if (SchoolModel.Instance.GetWorkData(chrID).Dispatch == DispatchType.Technology)
                {
                    var chr = CharacterModel.Instance.GetChrByID(chrID);
                    tempFinalSpeed += chr.GetWorkSpeed(DispatchType.Technology);
                }
            }

            tempResearchData.Progress += tempFinalSpeed * deltaTime;
            TechResearchInfo info = GetResearchInfoById(tempResearchData.InfoID);
            // Mirrors overall progress into each dispatched character's work data as a fraction.
            // Example: Progress 30 of TotalProgress 120 gives 0.25; on the finishing tick the
            // fraction can exceed 1.
            foreach (int chrID in mUserData.ResearchChrList)
            {
                var workData = SchoolModel.Instance.GetWorkData(chrID);
                if (workData.Dispatch == DispatchType.Technology)
                {
                    workData.Progress = (float)tempResearchData.Progress / (float)info.TotalProgress;
                }
            }

            // Clearing the current ID first leaves nothing in progress. OnResearchFinish then
            // completes the research, refreshes bonuses, unlocks dependants and, by default,
            // releases the assigned characters.
            if (tempResearchData.Progress >= info.TotalProgress)
            {
                mUserData.CurResearchID = null;
                OnResearchFinish(tempResearchData);
                
                EventDispatcher.Broadcast("MainHall.UpdateCurResearch");
                EventDispatcher.Broadcast("Tech.UpdateAllResearch");
            }
        }
    }

    public List<int> GetResearchChrList()
    {
        return mUserData.ResearchChrList;
    }

    /// <summary>
    /// Only characters that can work in Technology are added, and the given building becomes
    /// MainHallID, so the last call wins. A character already in the list is not added twice, but
    /// the update broadcasts still go out. Otherwise a system record reports the missing skill.
    /// </summary>
    public void ScheduleChr(int buildingID, int chrID)
    {
        var chr = CharacterModel.Instance.GetChrByID(chrID);
        if (chr.CanWork(DispatchType.Technology))
        {
            mUserData.MainHallID = buildingID;

            if (mUserData.ResearchChrList == null)
            {
                mUserData.ResearchChrList = new List<int>();
            }

            if (!mUserData.ResearchChrList.Contains(chrID))
            {
                mUserData.ResearchChrList.Add(chrID);
                CharacterModel.Instance.ScheduleChr(chrID, DispatchType.Technology, buildingID);
            }

            EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
            EventDispatcher.Broadcast("MainHall.UpdateResearchChrList");
        }
        else
        {
            string msg = LocalizationManager.Instance.Format(ConstText.NoMatchedSkill, chr.GetName());
            RecordModel.Instance.AddRecord(RecordType.System, msg);
        }
    }

    public void UnScheduleChr(int chrID)
    {
        // List.Remove is a no-op for an absent ID, but the character is still unscheduled and the
        // stored MainHallID's building is refreshed.
        mUserData.ResearchChrList.Remove(chrID);
        
        CharacterModel.Instance.UnScheduleChr(chrID);
        EventDispatcher.Broadcast("Building.UpdateBuildingItem", mUserData.MainHallID);
        EventDispatcher.Broadcast("MainHall.UpdateResearchChrList");
    }

    /// <summary>
    /// 获得任务分配的职位名称
    /// </summary>
    public string GetDispatchName(int buildingID, int chrID)
    {
        // The name comes from the character's current dispatch type in the school work data.
        WorkData workData = SchoolModel.Instance.GetWorkData(chrID);
        return CharacterModel.Instance.GetDispatchNameByType((int) workData.Dispatch);
    }

    /// <summary>
    /// 获得当前研究
    /// </summary>
    public string GetCurResearch()
    {
        return mUserData.CurResearchID;
    }

    /// <summary>
    /// 获得科技研究队列人数
    /// </summary>
    public int GetResearchChrCount()
    {
        return mUserData.ResearchChrList.Count;
    }

    /// <summary>
    /// 设置当前科技研究
    /// </summary>
    public void SetCurResearch(string researchID)
    {
        // Only records the ID. StartResearch changes status and charges costs, and GameUpdate
        // advances this research only while its status is OnDeveloping.
        mUserData.CurResearchID = researchID;
    }

    /// <summary>
    /// Builds the effect summary from the Desc text of each effect's child language entry, keyed by
    /// ItemId: value effects first, then flag effects. "、" goes only between items of the same
    /// list, so values A and B with flag C give "descA、descBdescC".
    /// </summary>
    public string GetDetailInfo(TechResearchInfo research)
    {
        StringBuilder tempSB = Util.GetStringBuilder();

        var tempLanguageData = research.GetLanguageData();
        for (int i = 0; i < research.ValueList.Count; i++)
        {
            tempSB.Append(tempLanguageData.ChildMap[research.ValueList[i].ItemId].GetText("Desc"));
            if (i != research.ValueList.Count - 1)
            {
                tempSB.Append("、");
            }
        }

        for (int i = 0; i < research.FlagList.Count; i++)
        {
            tempSB.Append(tempLanguageData.ChildMap[research.FlagList[i].ItemId].GetText("Desc"));
            if (i != research.FlagList.Count - 1)
            {
                tempSB.Append("、");
            }
        }

        var temp = tempSB.ToString();
        // The pooled builder is returned only after its text has been copied out.
        Util.RecycleStringBuiler(tempSB);
        
        return temp;
    }

    /// <summary>
    /// Only the query is lowercased and keys are compared as stored, case-sensitively, so a key
    /// with upper-case letters can match only on its lower-case parts; an empty query matches every
    /// key.
    /// </summary>
    public void SearchValues(string itemName)
    {
        mResultValues.Clear();
        string lowName = itemName.ToLower();
        foreach (var kv in mGameData.ValueMap)
        {
            if (kv.Key.Contains(lowName))
            {
                mResultValues.Add(kv.Key);
            }
        }
    }
    
    public void SearchFlags(string itemName)
    {
        mResultFlags.Clear();
        string lowName = itemName.ToLower();
        foreach (var kv in mGameData.FlagMap)
        {
            if (kv.Key.Contains(lowName))
            {
                mResultFlags.Add(kv.Key);
            }
        }
    }

    public void ClearCurModuleValue()
    {
        // Removes every value definition from game config; nothing else here prunes research
        // effects that refer to them.
        mGameData.ValueMap.Clear();
    }
    public void ClearCurModuleFlag()
    {
        mGameData.FlagMap.Clear();
    }

    public TechValueItem GetValueInfo(string valueID)
    {
        // TryGetValue leaves null in the out variable when the ID is absent, so callers get null
        // rather than an exception.
        mGameData.ValueMap.TryGetValue(valueID, out TechValueItem value);
        return value;
    }
    public void AddNewValue(string ID)
    {
        TechValueItem item = new TechValueItem();
        item.ID = ID;
        // Dictionary.Add throws on a duplicate ID.
        mGameData.ValueMap.Add(ID, item);
    }
    public void RemoveValue(string item)
    {
        mGameData.ValueMap.Remove(item);
    }
    
    public TechFlagItem GetFlagInfo(string valueID)
    {
        mGameData.FlagMap.TryGetValue(valueID, out TechFlagItem flag);
        return flag;
    }
    public void AddNewFlag(string ID)
    {
        TechFlagItem item = new TechFlagItem();
        item.ID = ID;
        // Dictionary.Add throws on a duplicate ID, as with values.
        mGameData.FlagMap.Add(ID, item);
    }
    public void RemoveFlag(string item)
    {
        mGameData.FlagMap.Remove(item);
    }

    public bool ValidModuleAndValue(string valueId)
    {
        return mGameData.ValueMap.ContainsKey(valueId);
    }
    
    public bool ValidModuleAndFlag(string flagId)
    {
        return mGameData.FlagMap.ContainsKey(flagId);
    }

    public void SaveModuleInfos()
    {
        DataManager.Instance.Save(Consts.TechConfigFilePath, mGameData, DataType.Game, -1);
    }

    /// <summary>
    /// Runs in two phases. First it seeds one zero-bonus entry per defined value and flag. Then it
    /// attaches every research data in the save to the entries its info's effects name. An effect
    /// whose item is missing from ValueMap or FlagMap is skipped. Totals are computed last by
    /// RefreshAllAbility from completed researches only.
    /// </summary>
    private void LoadAbilityFromTechProfile()
    {
        NumericDict.Clear();
        BoolDict.Clear();

        // 添加默认
        foreach (var kv in mGameData.ValueMap)
        {
            TechUserNumeric numeric = new TechUserNumeric();
            numeric.valueId = kv.Value.ID;
            numeric.ration = 0;
            numeric.addition = 0;
            numeric.defaultValue = kv.Value.defaultValue;
            numeric.researchList = new List<TechResearchData>();
            NumericDict[kv.Value.ID] = numeric;
        }
        foreach (var kv in mGameData.FlagMap)
        {
            TechUserBool userBool = new TechUserBool();
            userBool.valueId = kv.Value.ID;
            userBool.completed = false;
            userBool.defaultValue = kv.Value.defaultValue;
            userBool.researchList = new List<TechResearchData>();
            BoolDict[kv.Value.ID] = userBool;
        }

        foreach (var kv in mUserData.ResearchDataMap)
        {
            var researchData = kv.Value;
            // May read the info from disk if it is not cached yet.
            var research = GetResearchInfoById(researchData.InfoID);
            foreach (var effect in research.ValueList)
            {
                if(NumericDict.ContainsKey(effect.ItemId))
                {
                    NumericDict[effect.ItemId].researchList.Add(researchData);
                }
                else
                {
                    if (this.mGameData.ValueMap.TryGetValue(effect.ItemId, out var value))
                    {
                        NumericDict[effect.ItemId] = new TechUserNumeric
                        {
                            valueId = effect.ItemId,
                            ration = 0f,
                            addition = 0f,
                            defaultValue = value.defaultValue,
                            researchList = new List<TechResearchData>() {researchData}
                        };
                    }
                }
            }

            foreach (var flag in research.FlagList)
            {
                if (BoolDict.ContainsKey(flag.ItemId))
                {
                    BoolDict[flag.ItemId].researchList.Add(researchData);
                }
                else
                {
                    if (this.mGameData.FlagMap.TryGetValue(flag.ItemId, out var item))
                    {
                        BoolDict[flag.ItemId] = new TechUserBool
                        {
                            valueId = item.ID,
                            completed = false,
                            defaultValue = item.defaultValue,
                            researchList = new List<TechResearchData>() {researchData}
                        };
                    }
                }
            }
        }

        RefreshAllAbility();
    }

    /// <summary>
    /// Recomputes every bonus from scratch; needed after any research status change made outside
    /// OnResearchFinish.
    /// </summary>
    public void RefreshAllAbility()
    {
        RefreshAllValue();
        RefreshAllFlag();
    }

    /// <summary>
    /// Each entry is reset to 0 and rebuilt, and only Completed researches contribute, via
    /// GetRationAndAddition, so a research's effect is reflected only after a refresh following
    /// completion.
    /// </summary>
    private void RefreshAllValue()
    {
        foreach (var kv in NumericDict)
        {
            var value = kv.Value;
            value.ration = 0;
            value.addition = 0;
            foreach (var tech in value.researchList)
            {
                if (tech.status == ResearchStatus.Completed)
                {
                    tech.GetRationAndAddition(value.valueId, ref value.ration, ref value.addition);
                }
            }
        }
    }
    
    /// <summary>
    /// Same recomputation for a single item; does nothing for an ID with no entry.
    /// </summary>
    private void RefreshValue(string moduleId, string itemId)
    {
        if (NumericDict.ContainsKey(itemId))
        {
            var value = NumericDict[itemId];
            value.ration = 0;
            value.addition = 0;
            foreach (var tech in value.researchList)
            {
                if (tech.status == ResearchStatus.Completed)
                {
                    tech.GetRationAndAddition(value.valueId, ref value.ration, ref value.addition);
                }
            }
        }
    }

    /// <summary>
    /// A flag is completed as soon as any one linked research is Completed.
    /// </summary>
    private void RefreshAllFlag()
    {
        foreach (var kv in BoolDict)
        {
            var flag = kv.Value;
            flag.completed = false;
            foreach (var tech in flag.researchList)
            {
                if (tech.status == ResearchStatus.Completed)
                {
                    flag.completed = true;
                    break;
                }
            }
        }
    }
    private void RefreshFlag(string itemId)
    {
        if (BoolDict.ContainsKey(itemId))
        {
            var flag = BoolDict[itemId];
            flag.completed = false;
            foreach (var tech in flag.researchList)
            {
                if (tech.status == ResearchStatus.Completed)
                {
                    flag.completed = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Example: default 100, ration 0.2 and addition 5 give 100 × 1.2 + 5 = 125. A null, empty or
    /// unknown ID gives 0.
    /// </summary>
    public float GetValue(string itemId)
    {
        if (string.IsNullOrEmpty(itemId))
        {
            return 0;
        }

        if (NumericDict.TryGetValue(itemId, out var value))
        {
            return value.defaultValue * (1 + value.ration) + value.addition;
        }

        return 0;
    }

    /// <summary>
    /// True if the flag defaults on or any linked research is completed; null, empty or unknown IDs
    /// give false.
    /// </summary>
    public bool GetFlag(string itemId)
    {
        if (string.IsNullOrEmpty(itemId))
        {
            return false;
        }

        if (BoolDict.ContainsKey(itemId))
        {
            var flag = BoolDict[itemId];
            return flag.defaultValue || flag.completed;
        }
        return false;
    }

    /// <summary>
    /// A successful load is cached and given its TechResearch language data. A failed load returns
    /// null and is not cached, so GetResearchInfoById tries the disk again on every call for that
    /// ID.
    /// </summary>
    public TechResearchInfo LoadResearchInfoByID(string ID)
    {
        string path = $"{Consts.ResearchPath}{ID}/{ID}";
        var researchInfo = DataManager.Instance.Load<TechResearchInfo>(path, DataType.Game, -1);
        if (researchInfo != null)
        {
            mResearchInfoMap[ID] = researchInfo;
            var languageData = LocalizationManager.Instance.GetLanguageData(LocalizationType.TechResearch, ID);
            researchInfo.SetLanguageData(languageData);
        }
        return researchInfo;
    }

    #region(Userdata)

    /// <summary>
    /// First pass: each tree ID without saved data gets new data with the info's InitStatus.
    /// Initially completed ones go through OnResearchFinish without records. Second pass: any
    /// Locked research whose preconditions are all Completed becomes Unlocked. The bonus refresh
    /// done inside OnResearchFinish here is redone by LoadAbilityFromTechProfile, which runs right
    /// after.
    /// </summary>
    public void LoadUserTechTree(int index)
    {
        this.mUserData = DataManager.Instance.Load<TechUserData>(Consts.UserFilePath, DataType.User, index);
        if (mUserData == null)
        {
            this.mUserData = new TechUserData();
            this.mUserData.ResearchDataMap = new Dictionary<string, TechResearchData>();
            this.mUserData.ResearchChrList = new List<int>();
        }

        foreach (var researchID in mGameData.TreeInfo.ResearchInfoList)
        {
            var researchData = GetResearchDataById(researchID);
            if (researchData == null)
            {
                var researchInfo = GetResearchInfoById(researchID);
                researchData = new TechResearchData
                {
                    InfoID = researchID, status = researchInfo.InitStatus
                };
                mUserData.ResearchDataMap.Add($"{researchID}", researchData);
                if (researchInfo.InitStatus == ResearchStatus.Completed)
                {
                    // With showRecord false, no record is written and the assigned character list
                    // is left as is; the finish and building broadcasts still fire.
                    OnResearchFinish(researchData, false);
                }
            }
        }

        foreach (var researchID in mGameData.TreeInfo.ResearchInfoList)
        {
            var researchData = GetResearchDataById(researchID);
            var re = GetResearchInfoById(researchID);
            // Also covers data restored from the save, which the first pass left untouched;
            // preconditions are looked up by research ID in the user map.
            if (researchData.status == ResearchStatus.Locked)
            {
                bool allComplete = true;
                for (int i = 0; i < re.PreconditionList.Count; i++)
                {
                    var preID = re.PreconditionList[i];
                    var preResearchData = GetResearchDataById(preID);
                    if (preResearchData.status != ResearchStatus.Completed)
                    {
                        allComplete = false;
                        break;
                    }
                }

                if (allComplete)
                {
                    researchData.status = ResearchStatus.Unlocked;
                }
            }
        }
    }

    /// <summary>
    /// 选择查看的技能
    /// </summary>
    public void SelectResearch(TechResearchInfo research)
    {
        CurSelectResearch = research;
    }

    /// <summary>
    /// Strips the ID from every tree member's preconditions, then drops it from the tree list and
    /// the info cache. Files already saved for it are not deleted here.
    /// </summary>
    public void RemoveResearchFromTree(TechResearchInfo research)
    {
        foreach (var otherResearch in mGameData.TreeInfo.ResearchInfoList)
        {
            var info = GetResearchInfoById(otherResearch);
            info.PreconditionList.Remove(research.ID);
        }

        mGameData.TreeInfo.ResearchInfoList.Remove(research.ID);
        mResearchInfoMap.Remove(research.ID);
    }

    public void AddNewValueIntoResearch(string itemId, float ratio, float addition)
    {
        // An item already present makes the call a no-op, so each item appears at most once per
        // research.
        foreach (var i in CurSelectResearch.ValueList)
        {
            if (i.ItemId == itemId)
            {
                return;
            }
        }

        TechGameValueEffect newValue = new TechGameValueEffect()
        {
            ItemId = itemId,
            Ratio = ratio,
            Addition = addition
        };

        LanguageData languageData = new LanguageData()
        {
            ID = itemId,
            Map = new Dictionary<string, string>()
        };
        // Each effect gets its own child language entry keyed by item ID, which GetDetailInfo
        // reads; Dictionary.Add throws if that key already exists.
        CurSelectResearch.GetLanguageData().ChildMap.Add(itemId, languageData);
        // Placeholder description to be edited later.
        languageData.SetText("Desc", "效果描述" + itemId);

        CurSelectResearch.ValueList.Add(newValue);
    }

    public void AddNewFlagIntoResearch(string itemId)
    {
        // As with values, an item already present makes the call a no-op.
        foreach (var i in CurSelectResearch.FlagList)
        {
            if (i.ItemId == itemId)
            {
                return;
            }
        }

        TechGameFlagEffect newValue = new TechGameFlagEffect()
        {
            ItemId = itemId,
        };

        LanguageData languageData = new LanguageData()
        {
            ID = itemId,
            Map = new Dictionary<string, string>()
        };
        CurSelectResearch.GetLanguageData().ChildMap.Add(itemId, languageData);
        languageData.SetText("Desc", "效果描述" + itemId);

        CurSelectResearch.FlagList.Add(newValue);
    }
    
    /// <summary>
    /// Removes the language child as well, keeping ChildMap in step with the effect lists.
    /// </summary>
    public void RemoveValueFromResearch(TechGameValueEffect item)
    {
        CurSelectResearch.GetLanguageData().RemoveChild(item.ItemId);
        CurSelectResearch.ValueList.Remove(item);
    }
    public void RemoveFlagFromResearch(TechGameFlagEffect item)
    {
        CurSelectResearch.GetLanguageData().RemoveChild(item.ItemId);
        CurSelectResearch.FlagList.Remove(item);
    }

    /// <summary>
    /// Returns null without changes when the ID is already cached. Otherwise it appends the ID to
    /// the tree and builds an info with empty lists, cost map and placeholder Name and Desc.
    /// Nothing is written to disk until SaveInfo.
    /// </summary>
    public TechResearchInfo AddNewResearch(string ID)
    {
        if (!mResearchInfoMap.ContainsKey(ID))
        {
            var researchInfo = new TechResearchInfo();
            mGameData.TreeInfo.ResearchInfoList.Add(ID);
            researchInfo.ID = ID;
            var languageData = new LanguageData()
            {
                ID = ID,
                Map = new Dictionary<string, string>(),
                ChildMap = new Dictionary<string, LanguageData>(),
                Type = 9
            };
            languageData.SetText("Name", "名称" + ID);
            languageData.SetText("Desc", "描述" + ID);
            researchInfo.SetLanguageData(languageData);
            researchInfo.PreconditionList = new List<string>();
            researchInfo.ValueList = new List<TechGameValueEffect>();
            researchInfo.FlagList = new List<TechGameFlagEffect>();
            researchInfo.CostMap = new Dictionary<string, int>();
            mResearchInfoMap[ID] = researchInfo;
            return researchInfo;
        }

        return null;
    }

    /// <summary>
    /// Only the tree's ID list is emptied; cached infos in mResearchInfoMap stay and are still
    /// written by SaveResearchInfos.
    /// </summary>
    public void ClearCurTree()
    {
        mGameData.TreeInfo.ResearchInfoList.Clear();
        CurSelectResearch = null;
    }
    #endregion

    #region(Util)

    public TechResearchData GetResearchDataById(string researchId)
    {
        // Null or empty IDs and IDs absent from the save map give null.
        if(!string.IsNullOrEmpty(researchId) && mUserData.ResearchDataMap.TryGetValue(researchId, out TechResearchData researchData))
        {
            return researchData;
        }

        return null;
    }

    public TechResearchInfo GetResearchInfoById(string researchInfoId)
    {
        if(!string.IsNullOrEmpty(researchInfoId))
        {
            string id = $"{researchInfoId}";
            if (!mResearchInfoMap.TryGetValue(id, out TechResearchInfo researchInfo))
            {
                // Cache miss falls back to the disk; the result can still be null if that load
                // fails.
                researchInfo = LoadResearchInfoByID(researchInfoId);
            }
            return researchInfo;
        }

        return null;
    }

    public Dictionary<string, TechResearchInfo> GetAllResearchInfoMap()
    {
        return mResearchInfoMap;
    }

    /// <summary>
    /// Appends to the caller's list without clearing it and returns the same list.
    /// </summary>
    public List<TechResearchData> GetAllResearches(List<TechResearchData> result)
    {
        foreach (var kv in mUserData.ResearchDataMap)
        {
            TechResearchData researchData = kv.Value;
            result.Add(researchData);
        }
        return result;
    }


    /// <summary>
    /// Checks money against Cost, prestige, school level and every CostMap item amount, returning
    /// false at the first shortfall. Status and preconditions are not checked here.
    /// </summary>
    public bool CanResearch(string infoID)
    {
        var researchInfo = GetResearchInfoById(infoID);
        if (researchInfo.Cost > ItemModel.Instance.GetMoney())
        {
            return false;
        }

        if (researchInfo.RequiredPrestige > SchoolModel.Instance.GetPrestige())
        {
            return false;
        }

        if (researchInfo.RequireSchoolLevel > SchoolModel.Instance.GetSchoolLevel())
        {
            return false;
        }

        foreach (var kv in researchInfo.CostMap)
        {
            if (ItemModel.Instance.GetInventoryItemAmount(kv.Key) < kv.Value)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Deducts Cost and each CostMap amount, resets Progress to 0 and sets OnDeveloping. It does
    /// not set CurResearchID, which GameUpdate reads, so SetCurResearch is also needed for progress
    /// to advance.
    /// </summary>
    public void StartResearch(string researchID)
    {
        var data = GetResearchDataById(researchID);
        var info = GetResearchInfoById(researchID);
        ItemModel.Instance.AddMoney(-info.Cost);
        foreach (var kv in info.CostMap)
        {
            ItemModel.Instance.ConsumeInventoryItemByInfoID(kv.Key, kv.Value);
        }

        data.Progress = 0;
        data.status = ResearchStatus.OnDeveloping;
    }

    /// <summary>
    /// Status is set before the refreshes, since RefreshValue and RefreshFlag count only Completed
    /// researches.
    /// </summary>
    public void OnResearchFinish(TechResearchData research, bool showRecord = true)
    {
        research.status = ResearchStatus.Completed;
        TechResearchInfo info = GetResearchInfoById(research.InfoID);

        foreach (var nodeValue in info.ValueList)
        {
            RefreshValue(nodeValue.ModuleId, nodeValue.ItemId);
        }

        foreach (var flag in info.FlagList)
        {
            RefreshFlag(flag.ItemId);
        }

        // Pooled list of all research data in the save, used to find researches this completion
        // may unlock.
        var allReaserch = ListPool<TechResearchData>.Get();
        GetAllResearches(allReaserch);
        foreach (var research2 in allReaserch)
        {
            if (research2.status == ResearchStatus.Locked)
            {
                var research2Info = GetResearchInfoById(research2.InfoID);
                bool allComplete = true;
                foreach (var preID in research2Info.PreconditionList)
                {
                    var preResearchData = GetResearchDataById(preID);
                    // A precondition with no research data counts as not completed, so the
                    // research stays Locked.
                    if (preResearchData == null || preResearchData.status != ResearchStatus.Completed)
                    {
                        allComplete = false;
                        break;
                    }
                }

                if (allComplete)
                {
                    research2.status = ResearchStatus.Unlocked;
                    mUserData.ResearchDataMap[research2.InfoID] = research2;
                }
            }
        }

        ListPool<TechResearchData>.Recycle(allReaserch);


        EventDispatcher.Broadcast("Tech.OnResearchFinish", research.InfoID);
        // On a normal finish the result is recorded, and every assigned character is unscheduled,
        // recorded and removed from the list.
        if(showRecord)
        {
            string msg = LocalizationManager.Instance.Format(ConstText.FinishResearch, info.GetName());
            RecordModel.Instance.AddRecord(RecordType.School, msg);

            foreach (var chrID in mUserData.ResearchChrList)
            {
                CharacterModel.Instance.UnScheduleChr(chrID);
                var chr = CharacterModel.Instance.GetChrByID(chrID);
                string msg2 = LocalizationManager.Instance.Format(ConstText.ChrFinishResearch, chr.GetName());
                RecordModel.Instance.AddRecord(RecordType.School, msg2);
            }
            mUserData.ResearchChrList.Clear();
        }
        EventDispatcher.Broadcast("Building.UpdateBuildingItem", mUserData.MainHallID);
    }

    public void Save(int index)
    {
        // Writes the user tree to the given save slot.
        DataManager.Instance.Save(Consts.UserFilePath, mUserData, DataType.User, index);
    }
    public void SaveResearchInfo(TechResearchInfo researchInfo)
    {
        // Uses the same per-ID path as LoadResearchInfoByID and saves the info's language data
        // alongside it.
        string path = $"{Consts.ResearchPath}{researchInfo.ID}/{researchInfo.ID}";
        DataManager.Instance.Save(path, researchInfo, DataType.Game, -1);
        LocalizationManager.Instance.SaveLanguageData(LocalizationType.TechResearch, researchInfo.ID, researchInfo.GetLanguageData());
    }
    public void SaveResearchInfos()
    {
        foreach (var info in mResearchInfoMap.Values)
        {
            SaveResearchInfo(info);
        }
    }
    #endregion
}
