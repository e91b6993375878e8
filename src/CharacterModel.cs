/*
 * Holds the shapes of the character game data and save data, and the model that loads characters,
 * builds them and sets their jobs. Init subscribes to the load and save events, so nothing is
 * filled until those events fire. LoadGameData must run before any character is built, because
 * building reads mGameData and the template map. Every character is made through NewCharacter,
 * which takes its ID from NextChrID. AddChrFromInfo copies a template, CreateRandomCharacter adds
 * random names and preset stats on top, and CreateRecruit spreads points and applies settings on
 * top of that. AddPlayerChr gives a member a WorkData entry in SchoolModel, which the dispatch
 * methods read and change.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色表: the property table, constants, natures, traits, settings and jobs of characters.
/// </summary>
public class CharacterGameData
{
    public List<CharacterProperty> PropertyList;
    public Dictionary<string, int> ConstantMap;
    public DispatchInfo[] DispatchInfos;
    public CharacterNature[] CharacterNatureTable;
    public Dictionary<int, Characteristic> CharacteristicMap;
    /// <summary>
    /// One list per ChrSettingType, indexed by (int)type; GetChrSetting and GetRandomChrSettingID
    /// use the position in that list as the setting's ID.
    /// </summary>
    public List<CharacterSetting>[] ChrSettingTable;
    public int[] CharacterSettingNameTable;
    public List<CharacterPropertyType> TalentPropertyList;
    public GenderTypeInfo[] GenderTypeInfos;
    public CharacterHPStatusInfo[] HPStatusInfos;
    public Dictionary<SkillType, CharacterPropertyType> SkillInterestMap;
    public BodyPart[] BodyPartList;
    public List<List<string>> ClothList;
    public float MaxPotential;
    public string RecruitInfoID;
}

/// <summary>
/// Every character made in this save, the school's members and its leader.
/// </summary>
public class CharacterUserData
{
    /// <summary>
    /// The next ID that NewCharacter hands out. A new save starts it at 1, and this model only
    /// increments it, so IDs are never reused within a save.
    /// </summary>
    public int NextChrID;
    /// <summary>
    /// -1 means there is no leader; AddPlayerChr makes the first member added the leader.
    /// </summary>
    public int LeaderChrID;
    public List<int> PlayerChrIDList;
    /// <summary>
    /// Holds every character built in the save, whether or not it is on PlayerChrIDList.
    /// </summary>
    public Dictionary<int, Character> ChrMap;
}

/// <summary>
/// Characters: the named character templates (game data, one folder per template), the characters
/// of the save, the school's members and what they are sent to do.
/// </summary>
public class CharacterModel : ModelBase<CharacterModel>
{
    private const string InfoPath = "Character/Info/";

    private ILogService mLogService;
    public CharacterGameData mGameData;
    public CharacterUserData mUserData;
    public Dictionary<string, CharacterInfo> mChrInfoMap = new Dictionary<string, CharacterInfo>();
    /// <summary>
    /// Rebuilt from PropertyList on each LoadGameData; a later entry for the same property replaces
    /// an earlier one.
    /// </summary>
    private Dictionary<CharacterPropertyType, CharacterProperty> mPropertyMap = new Dictionary<CharacterPropertyType, CharacterProperty>();

    public void Init(ILogService logService)
    {
        mLogService = logService;
        mName = "Character";
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<int>("SaveGame", Save);
    }

    public void LoadGameData()
    {
        mGameData = DataManager.Instance.Load<CharacterGameData>(mName, DataType.Game);
        // On a failed load this returns before the clears, so both maps keep whatever they held
        // before.
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
            return;
        }
        mPropertyMap.Clear();
        foreach (var prop in mGameData.PropertyList)
        {
            mPropertyMap[prop.property] = prop;
        }
        mChrInfoMap.Clear();
        // The pooled list must reach the Recycle call below; an exception between Get and Recycle
        // would leave it out of the pool.
        var idList = ListPool<string>.Get();
        DataManager.Instance.GetAllDirName(ref idList, InfoPath, DataType.Game);
        foreach (var id in idList)
        {
            // Each template is read from Character/Info/<id>/<id>. A folder whose file fails to
            // load is skipped without a log entry.
            var info = DataManager.Instance.Load<CharacterInfo>(InfoPath + id + "/" + id, DataType.Game);
            if (info != null)
            {
                info.SetLanguageData(LocalizationManager.Instance.GetLanguageData((int)LocalizationType.Character, id));
                mChrInfoMap[id] = info;
            }
        }
        ListPool<string>.Recycle(idList);
    }

    public void LoadUserData(int index)
    {
        mUserData = DataManager.Instance.Load<CharacterUserData>(mName, DataType.User, index);
        // If the slot has no save, the model starts fresh data with ID 1 as the next ID, no leader
        // and no characters.
        if (mUserData == null)
        {
            mUserData = new CharacterUserData()
            {
                NextChrID = 1,
                LeaderChrID = -1,
                PlayerChrIDList = new List<int>(),
                ChrMap = new Dictionary<int, Character>(),
            };
        }
        // Loaded characters need Init before use; on fresh data the map is empty and nothing runs.
        foreach (var chr in mUserData.ChrMap.Values)
        {
            chr.Init();
        }
    }

    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }

    #region 角色信息
    public CharacterInfo GetChrInfoByID(string infoID)
    {
        // Returns null for an unknown ID. AddChrFromInfo reads the result without a null check, so
        // callers of that method must pass a loaded template ID.
        mChrInfoMap.TryGetValue(infoID, out var info);
        return info;
    }
    public List<CharacterInfo> GetAllChrInfoList()
    {
        return new List<CharacterInfo>(mChrInfoMap.Values);
    }
    public void SaveChrInfo(CharacterInfo info)
    {
        DataManager.Instance.Save(InfoPath + info.ID + "/" + info.ID, info, DataType.Game);
    }
    public CharacterProperty GetPropertyInfo(CharacterPropertyType type)
    {
        // The dictionary indexer throws KeyNotFoundException for a type that PropertyList did not
        // list.
        return mPropertyMap[type];
    }
    public string GetPropertyName(CharacterPropertyType type)
    {
        return GetPropertyInfo(type).GetName();
    }
    public int GetConstantValue(string key)
    {
        return mGameData.ConstantMap[key];
    }
    public CharacterNature GetCharacterNature(int nature)
    {
        return mGameData.CharacterNatureTable[nature];
    }
    public Characteristic GetCharacteristic(int id)
    {
        return mGameData.CharacteristicMap[id];
    }
    public CharacterSetting GetChrSetting(ChrSettingType type, int index)
    {
        return mGameData.ChrSettingTable[(int)type][index];
    }
    /// <summary>
    /// A setting of the type open to the gender, drawn by weight; -1 when there is none.
    /// </summary>
    public int GetRandomChrSettingID(ChrSettingType type, int gender)
    {
        var list = mGameData.ChrSettingTable[(int)type];
        int total = 0;
        foreach (var setting in list)
        {
            // Bit (1 << gender) of GenderFlag marks the setting as open to that gender; closed
            // settings add nothing to the total.
            total += (setting.GenderFlag & (1 << gender)) != 0 ? setting.Weight : 0;
        }
        // Example: weights 2, 3 and 5, with the middle setting closed, give a total of 7. A roll
        // of 4 becomes 2 after the first setting, skips the second, and becomes -3 at the third,
        // so index 2 is returned. If the total is 0, the roll is 0 and never drops below 0, so the
        // method returns -1.
        int roll = Random.Range(0, total);
        for (int i = 0; i < list.Count; i++)
        {
            if ((list[i].GenderFlag & (1 << gender)) != 0)
            {
                roll -= list[i].Weight;
                if (roll < 0)
                {
                    return i;
                }
            }
        }
        return -1;
    }
    public BodyPart GetRandomBodyPart()
    {
        // Uniform pick; the int overload of Random.Range excludes the upper bound, so every index
        // is reachable.
        return mGameData.BodyPartList[Random.Range(0, mGameData.BodyPartList.Length)];
    }
    #endregion

    #region 角色
    public Character GetChrByID(int chrID)
    {
        // Returns null for an unknown ID, so GetLeader returns null while LeaderChrID is -1.
        mUserData.ChrMap.TryGetValue(chrID, out var chr);
        return chr;
    }
    public Character GetLeader()
    {
        return GetChrByID(mUserData.LeaderChrID);
    }
    public List<int> GetPlayerChrIDList()
    {
        // Returns the live save list itself, not a copy, so any change a caller makes goes into
        // the save.
        return mUserData.PlayerChrIDList;
    }
    /// <summary>
    /// The members that are at the school (not travelling), in a new list.
    /// </summary>
    public List<int> GetPlayerDispatchableChrList()
    {
        var list = new List<int>();
        foreach (int chrID in mUserData.PlayerChrIDList)
        {
            var workData = SchoolModel.Instance.GetWorkData(chrID);
            // A member with no WorkData counts as dispatchable, just like one that is not
            // travelling.
            if (workData == null || workData.Dispatch != DispatchType.Travel)
            {
                list.Add(chrID);
            }
        }
        return list;
    }

    private Character NewCharacter(string infoID, int gender, int age, int nature)
    {
        // The post-increment gives the character the current counter value and then advances the
        // counter for the next one.
        var chr = new Character() { ID = mUserData.NextChrID++, InfoID = infoID, gender = gender, age = age, Nature = nature };
        chr.Create();
        mUserData.ChrMap[chr.ID] = chr;
        return chr;
    }

    /// <summary>
    /// A character made from a template: its name, gender, age, nature, stats, crafts and
    /// equipment.
    /// </summary>
    public Character AddChrFromInfo(string infoID)
    {
        var info = GetChrInfoByID(infoID);
        var chr = NewCharacter(infoID, info.gender, info.age, info.Nature);
        chr.Name = info.GetName();
        chr.AllianceID = info.AllianceID;
        if (info.Properties != null)
        {
            foreach (var pair in info.Properties)
            {
                // Complex stats also take the template value as their Base, not just as their
                // current value.
                var stat = chr.GetStat(pair.Key);
                if (stat is ComplexCharacterStat complexStat)
                {
                    complexStat.Base = pair.Value;
                }
                stat.SetCurrentRawValue(pair.Value);
            }
        }
        if (info.SkillMap != null)
        {
            foreach (var pair in info.SkillMap)
            {
                chr.GetSkillData(pair.Key).Level = pair.Value;
            }
        }
        // Makes new maps and new MartialSkillData objects, so later changes to the character do
        // not reach the template.
        chr.MartialSkillMap = new Dictionary<string, MartialSkillData>();
        if (info.MartialSkillMap != null)
        {
            foreach (var pair in info.MartialSkillMap)
            {
                chr.MartialSkillMap[pair.Key] = new MartialSkillData { ID = pair.Key, Level = pair.Value.Level, Exp = pair.Value.Exp, Rank = pair.Value.Rank };
            }
        }
        chr.EquipMartialSkillMap = info.EquipMartialSkillMap != null ? new Dictionary<int, string>(info.EquipMartialSkillMap) : new Dictionary<int, string>();
        if (info.EquipList != null)
        {
            using (ListPool<ItemData>.Block(out var itemList))
            {
                foreach (var itemInfoID in info.EquipList)
                {
                    // Each equipment ID can add items to the shared list; all of them are equipped
                    // once they are generated.
                    ItemModel.Instance.GenerateItemDataFromInfo(itemInfoID, itemList);
                }
                foreach (var itemData in itemList)
                {
                    chr.EquipItem(itemData, false);
                }
            }
        }
        // Stats are recomputed only after the base values and the equipment are in place, so
        // equipment bonuses are included.
        CharacterStatUtility.Instance.UpdateAllStat(chr);
        return chr;
    }

    /// <summary>
    /// A character of the template with a random name, the given gender and nature, the preset's
    /// stats and crafts over the template's, and the cloth (null: none).
    /// </summary>
    public Character CreateRandomCharacter(CharacterEntityPreset preset, string infoID, int gender, int nature, string clothID)
    {
        // The template's gender, nature and name are written first and then overwritten here. The
        // character is already in ChrMap at this point.
        var chr = AddChrFromInfo(infoID);
        chr.gender = gender;
        chr.Nature = nature;
        chr.Surname = LocalizationManager.Instance.GenerateSurname();
        chr.Name = LocalizationManager.Instance.GeneratePersonalName(gender);
        if (preset != null)
        {
            foreach (var pair in preset.Properties)
            {
                // The int overload of Random.Range excludes its upper bound, so the +1 makes the
                // pair inclusive: {3, 5} yields 3, 4 or 5.
                chr.SetStatRawValue(pair.Key, Random.Range(pair.Value[0], pair.Value[1] + 1));
            }
        }
        if (clothID != null)
        {
            using (ListPool<ItemData>.Block(out var itemList))
            {
                ItemModel.Instance.GenerateItemDataFromInfo(clothID, itemList);
                // Only the first generated item is used as the cloth.
                chr.EquipMap[(int)EquipmentItemType.Cloth] = itemList[0].ID;
            }
        }
        return chr;
    }

    /// <summary>
    /// A new disciple of the gender: random name and nature, the point set's attribute points
    /// spread over the talents and its skill points over the crafts, and one setting of each type
    /// (an index per ChrSettingType, -1 for none) with its properties and crafts.
    /// </summary>
    public Character CreateRecruit(int gender, List<int> settingIDList, CharacterPointsSet pointSet)
    {
        // The nature is uniform over the values below ChrNature.Count.
        var chr = CreateRandomCharacter(null, mGameData.RecruitInfoID, gender, Random.Range(0, (int)ChrNature.Count), null);
        var talents = mGameData.TalentPropertyList;
        var talentValues = SpreadPoints(pointSet.AttributePoint, talents.Count);
        for (int i = 0; i < talents.Count; i++)
        {
            chr.SetStatRawValue(talents[i], talentValues[i]);
        }
        var skillLevels = SpreadPoints(pointSet.SkillPoint, (int)SkillType.Count);
        for (int i = 0; i < (int)SkillType.Count; i++)
        {
            chr.GetSkillData(i).Level = skillLevels[i];
        }
        // One entry per element of settingIDList; position i is read as ChrSettingType i.
        chr.playerCharacterData.characterSettings = new CharacterSettingData[settingIDList.Count];
        for (int i = 0; i < settingIDList.Count; i++)
        {
            chr.playerCharacterData.characterSettings[i] = new CharacterSettingData() { type = (ChrSettingType)i, index = settingIDList[i] };
            // A negative index is still recorded in the array, but it adds no properties or
            // crafts.
            if (settingIDList[i] < 0)
            {
                continue;
            }
            var setting = GetChrSetting((ChrSettingType)i, settingIDList[i]);
            if (setting.Properties != null)
            {
                foreach (var addProperty in setting.Properties)
                {
                    // Setting bonuses are added on top of the spread talent values and skill
                    // levels rather than replacing them.
                    chr.ChangeStatRawValue(addProperty.property, addProperty.Value.GetValue());
                }
            }
            if (setting.SkillMap != null)
            {
                foreach (var pair in setting.SkillMap)
                {
                    chr.GetSkillData(pair.Key).Level += pair.Value;
                }
            }
        }
        return chr;
    }

    /// <summary>
    /// count values that start at the point info's Min and share its Amount one point at a time,
    /// none going above Max.
    /// </summary>
    private int[] SpreadPoints(CharacterPointInfo pointInfo, int count)
    {
        var values = new int[count];
        for (int i = 0; i < count; i++)
        {
            values[i] = pointInfo.Min;
        }
        // The loop stops when Amount is used up or every value has reached Max. Example: 3 values
        // with Min 1, Max 3 and Amount 10 can hold only 9 − 3 = 6 more points, so all three end at
        // 3. With Amount 4, all 4 points are placed and the values sum to 7.
        for (int point = 0; point < pointInfo.Amount && count * pointInfo.Max > count * pointInfo.Min + point; point++)
        {
            int i = Random.Range(0, count);
            // The loop moves forward to the next value below Max. The loop condition above leaves
            // at least one such value, provided Min is no greater than Max.
            while (values[i] >= pointInfo.Max)
            {
                i = (i + 1) % count;
            }
            values[i]++;
        }
        return values;
    }

    public void AddPlayerChr(Character chr)
    {
        // Adding a character that is already a member changes nothing and broadcasts nothing.
        if (!mUserData.PlayerChrIDList.Contains(chr.ID))
        {
            mUserData.PlayerChrIDList.Add(chr.ID);
            // Creates or replaces the member's WorkData, leaving the member idle with no scheduled
            // or dispatched building.
            SchoolModel.Instance.mUserData.WorkDataMap[chr.ID] = new WorkData()
            {
                ChrID = chr.ID,
                Dispatch = DispatchType.Idling,
                Schedule = DispatchType.Idling,
                ScheduleBuildingID = -1,
                DispatchBuildingID = -1,
            };
            if (mUserData.LeaderChrID == -1)
            {
                mUserData.LeaderChrID = chr.ID;
            }
            // Broadcasts go out after the list, the work data and the leader are updated, so
            // listeners see the new state.
            EventDispatcher.Broadcast("Character.AddPlayerChr", chr.ID);
            EventDispatcher.Broadcast("Character.UpdatePlayerChrList");
        }
    }
    #endregion

    #region 派遣
    public DispatchInfo GetDispatchInfo(int dispatchType)
    {
        // The dispatch type is used directly as an index into DispatchInfos.
        return mGameData.DispatchInfos[dispatchType];
    }
    public string GetDispatchNameByType(int dispatchType)
    {
        return LocalizationManager.Instance.GetText(GetDispatchInfo(dispatchType).NameID);
    }
    public string GetDispatchingNameByChrID(int chrID)
    {
        var workData = SchoolModel.Instance.GetWorkData(chrID);
        return LocalizationManager.Instance.GetText(GetDispatchInfo((int)workData.Dispatch).DispatchingNameID);
    }
    public string GetScheduleNameByChrID(int chrID)
    {
        var workData = SchoolModel.Instance.GetWorkData(chrID);
        return GetDispatchNameByType((int)workData.Schedule);
    }
    /// <summary>
    /// Gives the member the job at the building (-1: none) and sends them to it.
    /// </summary>
    public void ScheduleChr(int chrID, int dispatchType, int buildingID = -1)
    {
        var workData = SchoolModel.Instance.GetWorkData(chrID);
        // Both the schedule and the current dispatch are set, so the member starts the job at once
        // instead of only having it planned.
        workData.Schedule = (DispatchType)dispatchType;
        workData.Dispatch = (DispatchType)dispatchType;
        workData.ScheduleBuildingID = buildingID;
        workData.DispatchBuildingID = buildingID;
        EventDispatcher.Broadcast("Character.UpdateDispatch", chrID);
    }
    public void ScheduleChr(int chrID, DispatchType dispatchType, int buildingID = -1)
    {
        ScheduleChr(chrID, (int)dispatchType, buildingID);
    }
    /// <summary>
    /// Takes the member off their job; they idle.
    /// </summary>
    public void UnScheduleChr(int chrID)
    {
        // The building argument defaults to -1, so both building IDs are cleared as well.
        ScheduleChr(chrID, (int)DispatchType.Idling);
    }
    #endregion
}
