using System.Collections.Generic;

/// <summary>
/// The school: its name, prestige and level, and each member's work state (WorkData).
/// </summary>
public class SchoolModel : ModelBase<SchoolModel>
{
    private ILogService mLogService;
    public SchoolUserData mUserData;
    public SchoolGameData mGameData;

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "School";
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener("Time.OnQuarterChanged", OnQuarterChanged);
    }

    /// <summary>
    /// Once NextEventTime has come: with EventProbability a school event, drawn by weight, runs its
    /// trigger; the next check is EventUpdateIntervalMin..Max quarters on.
    /// </summary>
    private void OnQuarterChanged()
    {
        int now = TimeModel.Instance.TotalQuarters;
        if (mUserData == null || now < mUserData.NextEventTime)
        {
            return;
        }
        mUserData.NextEventTime = now + UnityEngine.Random.Range(mGameData.EventUpdateIntervalMin, mGameData.EventUpdateIntervalMax);
        int total = 0;
        foreach (var schoolEvent in mGameData.SchoolEventList)
        {
            total += schoolEvent.Weight;
        }
        if (total <= 0 || UnityEngine.Random.value >= mGameData.EventProbability)
        {
            return;
        }
        int roll = UnityEngine.Random.Range(0, total);
        foreach (var schoolEvent in mGameData.SchoolEventList)
        {
            roll -= schoolEvent.Weight;
            if (roll < 0)
            {
                Context context = ContextModel.Instance.GetContext();
                TriggerModel.Instance.ExecuteIgnoreEvent(schoolEvent.TriggerID, false, context);
                ContextModel.Instance.Recycle(context);
                return;
            }
        }
    }

    public void LoadGameData()
    {
        mGameData = DataManager.Instance.Load<SchoolGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    public void LoadUserData(int index)
    {
        mUserData = DataManager.Instance.Load<SchoolUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            mUserData = new SchoolUserData
            {
                EnrollChrIDList = new List<int>(),
                EnrollEntityIDList = new List<string>(),
                RelationMap = new Dictionary<int, AllianceRelation>(mGameData.InitRelationMap),
                WorkDataMap = new Dictionary<int, WorkData>(),
            };
        }
    }

    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// Saves the game data that the editors change (the school events).
    /// </summary>
    public void SaveByEditor()
    {
        DataManager.Instance.Save(mName, mGameData, DataType.Game);
    }

    /// <summary>
    /// Null for a character that is not a member.
    /// </summary>
    public WorkData GetWorkData(int chrID)
    {
        WorkData workData;
        mUserData.WorkDataMap.TryGetValue(chrID, out workData);
        return workData;
    }

    public int GetPrestige()
    {
        return mUserData.Prestige;
    }

    /// <summary>
    /// Prestige never falls below 0; with record the change is written to the record log.
    /// </summary>
    public void ChangePrestige(int value, bool record = false)
    {
        mUserData.Prestige = System.Math.Max(0, mUserData.Prestige + value);
        if (record)
        {
            RecordModel.Instance.AddRecord(RecordType.School, LocalizationManager.Instance.Format(ConstText.PrestigeChanged, value));
        }
        EventDispatcher.Broadcast("School.UpdatePrestige");
    }

    /// <summary>
    /// An idle man of the map signs up to join the school.
    /// </summary>
    public void EnrollChr(string entityID)
    {
        if (!mUserData.EnrollEntityIDList.Contains(entityID))
        {
            mUserData.EnrollEntityIDList.Add(entityID);
            EventDispatcher.Broadcast("MainHall.UpdateEnrollList");
        }
    }

    /// <summary>
    /// An idle man who leaves the map is no longer signed up.
    /// </summary>
    public void RemoveIdleMan(string entityID)
    {
        if (mUserData.EnrollEntityIDList.Remove(entityID))
        {
            EventDispatcher.Broadcast("MainHall.UpdateEnrollList");
        }
    }

    /// <summary>
    /// The school's moral stand is its leader's.
    /// </summary>
    public int Moral
    {
        get { return CharacterModel.Instance.GetLeader().GetCurrentValue(CharacterPropertyType.Moral); }
    }

    /// <summary>
    /// Sets or raises the school's relation value with an alliance; its level is the first whose
    /// cap holds the value.
    /// </summary>
    public void ChangeAllianceRelationValue(int allianceID, int value, ValueAlterMode mode, bool notify)
    {
        AllianceRelation relation;
        mUserData.RelationMap.TryGetValue(allianceID, out relation);
        relation.RelationValue = mode == ValueAlterMode.Set ? value : relation.RelationValue + value;
        AllianceRelationInfo[] infos = AllianceModel.Instance.mGameData.RelationInfos;
        relation.Level = infos[infos.Length - 1].Level;
        for (int i = 0; i < infos.Length; i++)
        {
            if (relation.RelationValue <= infos[i].MaxValue)
            {
                relation.Level = infos[i].Level;
                break;
            }
        }
        mUserData.RelationMap[allianceID] = relation;
    }

    /// <summary>
    /// The level of the first prestige step whose maximum the prestige has not passed.
    /// </summary>
    public int GetSchoolLevel()
    {
        PrestigeInfo[] infos = AllianceModel.Instance.mGameData.PrestigeInfoArray;
        for (int i = 0; i < infos.Length; i++)
        {
            if (mUserData.Prestige < infos[i].MaxPrestige)
            {
                return infos[i].Level;
            }
        }
        return infos[infos.Length - 1].Level;
    }

    /// <summary>
    /// A recruit's points: a level drawn by PointLevelProbability, and that level's row of
    /// PointInfoTable (attribute, skill, martial points); realmValue is the level drawn.
    /// </summary>
    public CharacterPointsSet GetRandomPointSet(out float realmValue)
    {
        float roll = UnityEngine.Random.Range(0f, 1f);
        int level = 0;
        while (level < mGameData.PointLevelProbability.Length - 1 && roll >= mGameData.PointLevelProbability[level])
        {
            roll -= mGameData.PointLevelProbability[level];
            level++;
        }
        realmValue = level;
        CharacterPointInfo[] row = mGameData.PointInfoTable[level];
        return new CharacterPointsSet() { AttributePoint = row[(int)CharacterPointType.Attribute], SkillPoint = row[(int)CharacterPointType.Skill], MartialPoint = row[(int)CharacterPointType.Martial] };
    }
}

public class IntruderInfo
{
    public int Wealth;
    public List<string> ChrInfoIDList;
    public int Level;
}

public class PrestigeInfo
{
    public int Level;
    public int NameID;
    public int MaxPrestige;
    public float[] DiscipleCountProbability;
}

public class EnrollAction
{
    public int CostEnergy;
    public float Factor;
    public int BaseFavor;
}

public class SchoolEvent
{
    public int NameID;
    public int Weight;
    public string TriggerID;
}

public class CharacterPointsSet
{
    public CharacterPointInfo AttributePoint;
    public CharacterPointInfo SkillPoint;
    public CharacterPointInfo MartialPoint;
}

/// <summary>
/// Per-member work state. Dispatch is where the member is physically sent, such as travel or sleep,
/// while Schedule is their assigned job. -1 in a building ID means none.
/// </summary>
public class WorkData
{
    public int ChrID;
    public DispatchType Dispatch;
    public DispatchType Schedule;
    public int ScheduleBuildingID;
    public int DispatchBuildingID;

    private float progress;
    /// <summary>
    /// Every set broadcasts an update, even when the value has not changed, so avoid setting it in
    /// tight loops.
    /// </summary>
    public float Progress
    {
        get { return progress; }
        set
        {
            progress = value;
            EventDispatcher.Broadcast("Character.UpdateProgrees", ChrID, progress);
        }
    }
}

public class SchoolUserData
{
    public string SchoolName;//门派名称
    public int Prestige;
    public int NextEventTime;
    public int NextInvadeTime;
    public int InvadeTime;
    public int InvadeAllianceID;
    public int InvadeIntruderIdx;
    // 已经加入的弟子
    public List<int> EnrollChrIDList;
    public List<string> EnrollEntityIDList;
    public Dictionary<int, AllianceRelation> RelationMap;
    /// <summary>
    /// Keyed by character ID. ScheduleModel expects every member it checks to have an entry here.
    /// </summary>
    public Dictionary<int, WorkData> WorkDataMap;
    public string LeaderSurname;
    public string LeaderPersonalName;
    public int NextDiseaseTime;
}

public class SchoolGameData
{
    public List<SchoolEvent> SchoolEventList;
    /// <summary>
    /// The min/max pairs below give the range each random interval is drawn from.
    /// </summary>
    public int EventUpdateIntervalMin;
    public int EventUpdateIntervalMax;
    public int InvadeIntervalMin;
    public int InvadeIntervalMax;
    public int InvadeTipTime;
    public float InvadeLoseMoneyRatio;
    public Dictionary<int, AllianceRelation> InitRelationMap;
    public float EventProbability;
    public int DismissalLostPrestige;
    public int BetrayLostPrestige;
    public List<string> CharacterSpawnLocationList;
    public List<EnrollAction> EnrollActionList;
    public CharacterPointInfo[][] PointInfoTable;
    public float[] PointLevelProbability;
    public Dictionary<string, int> InitialItemMap;
    public CharacterPointsSet LeaderPointsSet;
    public CharacterPointsSet DisciplePointsSet;
    public int DiseaseInterval;
    public float DiseaseChance;
    public List<string> DiseaseList;
    public List<string> RandomItemList;
}
