/*
 * Holds martial skill definitions in memory, resolves skill, rank, type and move data for the rest
 * of the game, and does the battle math for skill hits. Init registers listeners for three events.
 * On the game-data load, mGameData is filled and then each skill directory is read into
 * mMartialInfoMap. On a user-data load, mUserData is read or seeded, and a save writes mUserData
 * back. Lookups go through GetSkillInfoByID, which reads a skill from disk the first time it is
 * asked for and caches it. DoDamage, ApplyEnforceEffect and DoModifierDamage change character
 * stats, append battle text and fire triggers, while the editing methods near the end change
 * definitions in memory and write them back through SaveMartialInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Custom;
using static Skill;

public class MartialSkillModel : ModelBase<MartialSkillModel>
{
    /// <summary>
    /// IDs of the skills the debug panel hands out.
    /// </summary>
    public static class MartialID
    {
        public const string BaguaXinfa = "baguaxinfa";
        public const string DagouBang = "dagoubang";
        public const string DuguJiujian = "dugujiujian";
        public const string FeiyanHuixiang = "feiyanhuixiang";
        public const string FeiyanZoubi = "feiyanzoubi";
        public const string KuangfengJian = "kuangfengjian";
        public const string QixingJianfa = "qixingjianfa";
        public const string ZixiaShengong = "zixiashengong";
    }

    #region 变量定义和Init

    /// <summary>
    /// Cache of skill definitions keyed by skill ID. LoadSkillInfoByID, AddMartialSkill and
    /// CloneMartial add to it, and SetMartialID re-keys entries. It is never cleared here, so a
    /// reload overwrites same-key entries and leaves the rest in place. GetAllMartialSkillInfos
    /// hands out this same dictionary, so a caller that changes it changes the cache.
    /// </summary>
    readonly Dictionary<string, MartialSkillInfo> mMartialInfoMap = new Dictionary<string, MartialSkillInfo>();

    /// <summary>
    /// Set by Init and used for the load-failure and reload messages, so LoadGameData and Reset
    /// need Init to have run first.
    /// </summary>
    ILogService mLogService;
    /// <summary>
    /// 武功存档数据
    /// </summary>
    public MartialSkillUserData mUserData;
    /// <summary>
    /// 武功游戏基础数据
    /// </summary>
    public MartialSkillGameData mGameData;

    /// <summary>
    /// 武功数据路径
    /// </summary>
    public const string MartialInfoPath = "Martial/MartialInfo/";

    /// <summary>
    /// 对应模块初始化
    /// </summary>
    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "MartialSkill";
        // mName is set just before these listeners are added because it is the data key that Save,
        // LoadGameData and LoadUserData all pass to DataManager.
        EventDispatcher.AddListener<int>("SaveGame", Save); //游戏保存
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
    }

    /// <summary>
    /// 载入技能游戏数据
    /// </summary>
    public void LoadGameData()
    {
        // Game data is read from the Game store with slot -1. On null the error is logged and no
        // skill definitions are read, leaving mMartialInfoMap as it was.
        mGameData = Singleton<DataManager>.Instance.Load<MartialSkillGameData>(mName, DataType.Game, -1);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
        else
        {
            // The pooled list is filled with the directory names under MartialInfoPath. It is
            // sorted with string.CompareTo so skills load in a fixed order whatever order the
            // names come back in, and it is returned to the pool once every skill has been read.
            var skillIDs = ListPool<string>.Get();
            Singleton<DataManager>.Instance.GetAllDirName(ref skillIDs, MartialInfoPath);
            skillIDs.Sort((key1, key2) =>
            {
                return key1.CompareTo(key2);
            });
            for (int i = 0; i < skillIDs.Count; ++i)
            {
                string skillID = skillIDs[i];
                // The return value is ignored here; a directory whose file fails to load simply
                // adds nothing to the cache.
                LoadSkillInfoByID(skillID);
            }
            ListPool<string>.Recycle(skillIDs);
        }
    }

    /// <summary>
    /// 载入技能存档数据
    /// </summary>
    public void LoadUserData(int index)
    {
        // When no save exists this reads mGameData.SkillTypeInfoMap, so LoadGameData must have run
        // before LoadUserData.
        mUserData = Singleton<DataManager>.Instance.Load<MartialSkillUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            // With no save in that slot, a fresh record is made in which the basic skill of every
            // skill type counts as collected. Two types sharing one basic skill just set the same
            // key twice through the indexer.
            mUserData = new MartialSkillUserData
            {
                CollectedSkillMap = new Dictionary<string, bool>()
            };
            foreach (var skillTypeInfo in mGameData.SkillTypeInfoMap)
            {
                mUserData.CollectedSkillMap[skillTypeInfo.Value.BasicSkill.ID] = true;
            }
        }
    }

    /// <summary>
    /// (游戏中生效)重新加载游戏数据
    /// </summary>
    public void Reset()
    {
        // The skill cache is not cleared first. Skills created in memory but never written to disk
        // survive the reload, while skills found on disk are replaced by fresh reads.
        LoadGameData();
        mLogService.LogInfo("技能数据重新加载完成");
    }

    /// <summary>
    /// 游戏保存
    /// </summary>
    public void Save(int index)
    {
        // Writes mUserData into the given save slot under the same name key LoadUserData reads
        // from.
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// 批量修改数据
    /// </summary>
    public void FixData()
    {
    }

    private void FixMovesInfo(MartialSkillInfo martialInfo)
    {
    }
    #endregion

    #region 读取武学数据
    public string GetMartialPropertyName(string key)
    {
        // The map turns a property key into a text ID, which is then localized;
        // GetMartialMovesPropertyName does the same over the move-property map.
        return Singleton<LocalizationManager>.Instance.GetText(mGameData.MartialPropertyNameMap[key]);
    }

    public string GetMartialMovesPropertyName(string key)
    {
        return Singleton<LocalizationManager>.Instance.GetText(mGameData.MartialMovesPropertyNameMap[key]);
    }

    public Dictionary<string, MartialSkillInfo> GetAllMartialSkillInfos()
    {
        return mMartialInfoMap;
    }

    public MartialSkillInfo GetSkillInfoByID(string key)
    {

        // Cache first, disk second: a miss reads the skill through LoadSkillInfoByID, which caches
        // it on success. A failed read returns null and is not cached, so later calls for the same
        // key try the disk again.
        if (!mMartialInfoMap.TryGetValue(key, out var info))
        {
            info = LoadSkillInfoByID(key);
        }
        return info;
    }

    public MartialSkillInfo LoadSkillInfoByID(string key)
    {
        // Each skill lives in its own directory holding a file of the same name, e.g. key "abc"
        // reads "Martial/MartialInfo/abc/abc".
        var subPath = MartialInfoPath + key + "/" + key;
        var info = Singleton<DataManager>.Instance.Load<MartialSkillInfo>(subPath, DataType.Game);
        if (info != null)
        {
            // The skill's localized texts are attached before it is cached. A successful load
            // replaces any cached entry with the same key.
            info.SetLanguageData(Singleton<LocalizationManager>.Instance.LoadLanguageData((int)LocalizationType.Martial, key));
            mMartialInfoMap[key] = info;

            // Each attack effect and each defence effect in every defence list gets the skill's
            // own language data, so its texts resolve from the skill's entries.
            if (info.AttackEffectList != null)
            {
                foreach (var effect in info.AttackEffectList)
                {
                    var data = info.GetLanguageData();
                    effect.SetLanguageData(data);
                }
            }

            if (info.DefenceEffectMap != null)
            {
                foreach (var pair in info.DefenceEffectMap)
                {
                    foreach (var effect in pair.Value)
                    {
                        var data = info.GetLanguageData();
                        effect.SetLanguageData(data);
                    }
                }
            }
        }
        return info;
    }

    public MartialSkillTypeInfo GetSkillTypeInfo(int type)
    {
        // Type IDs index the game data's type table directly.
        return mGameData.SkillTypeInfoMap[type];
    }

    public bool HasCollectMartial(string skillKey)
    {
        // Only the presence of the key matters; the stored bool is never read. A null key returns
        // false before it can reach ContainsKey, which would throw on null.
        if (skillKey == null)
        {
            return false;
        }
        if (mUserData.CollectedSkillMap.ContainsKey(skillKey))
        {
            return true;
        }
        return false;
    }

    public bool CollectMartialSkill(string skillKey)
    {
        // Null and empty keys are refused. The result is true only when the key was newly added;
        // an already collected skill returns false and leaves the map unchanged.
        if (string.IsNullOrEmpty(skillKey))
        {
            return false;
        }
        if (!mUserData.CollectedSkillMap.ContainsKey(skillKey))
        {
            mUserData.CollectedSkillMap.Add(skillKey, true);
            return true;
        }
        return false;
    }

    public void GetCollectedSkillIDList(List<MartialSkillInfo> list, int type = -1)
    {
        // Results are appended to the caller's list without clearing it. A type of -1 means every
        // collected skill, and any other value keeps only skills whose TypeList contains that
        // type. Each collected ID goes through GetSkillInfoByID, so an uncached skill is read from
        // disk here.
        if (type == -1)
        {
            foreach (var pair in mUserData.CollectedSkillMap)
            {
                var info = GetSkillInfoByID(pair.Key);
                list.Add(info);
            }
        }
        else
        {
            foreach (var pair in mUserData.CollectedSkillMap)
            {
                var info = GetSkillInfoByID(pair.Key);
                if (info.TypeList.Contains(type))
                {
                    list.Add(info);
                }
            }
        }
    }

    public Dictionary<int, List<string>> GetAllSkillListMap()
    {
        Dictionary<int, List<string>> skillMap = new Dictionary<int, List<string>>();
        // One empty list is made for each type from 0 to MartialSkillType.Count - 1, so every type
        // key exists even when it has no skills. A skill with several types appears in each of
        // their lists. Only cached skills are listed, and their TypeList values must fall in that
        // range because no other keys exist.
        for (int i = 0; i < (int)MartialSkillType.Count; i++)
        {
            skillMap[i] = new List<string>();
        }
        foreach (var skillInfo in mMartialInfoMap.Values)
        {
            for (int i = 0; i < skillInfo.TypeList.Count; i++)
            {
                skillMap[skillInfo.TypeList[i]].Add(skillInfo.ID);
            }
        }
        return skillMap;
    }

    /// <summary>
    /// 获取对应武功的分类列表
    /// </summary>
    public Dictionary<int, List<string>> GetAddibleSkills(string chrInfoID)
    {
        Dictionary<int, List<string>> skillMap = new Dictionary<int, List<string>>();
        // Uses the same per-type layout as GetAllSkillListMap, but a skill is left out when the
        // character's MartialSkillMap already has its ID as a key.
        CharacterInfo chrInfo = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrInfoByID(chrInfoID);
        for (int i = 0; i < (int)MartialSkillType.Count; i++)
        {
            skillMap.Add(i, new List<string>());
        }
        foreach (var pair in mMartialInfoMap)
        {
            if (!chrInfo.MartialSkillMap.ContainsKey(pair.Key))
            {
                foreach (var type in pair.Value.TypeList)
                {
                    skillMap[type].Add(pair.Value.ID);
                }
            }
        }
        return skillMap;
    }

    public Dictionary<int, List<string>> GetEquipSkillsMap(Dictionary<string, MartialSkillData> skillDataMap, int skillType)
    {
        // The returned map has one key, skillType. A skill is kept when it carries that type and
        // is not the basic skill of any of its types; both checks resolve the skill through
        // GetSkillInfoByID.
        var skillMap = new Dictionary<int, List<string>>() { { skillType, new List<string>() } };
        foreach (var skillData in skillDataMap.Values)
        {
            if (!IsBasicSkill(skillData.ID) && GetSkillInfoByID(skillData.ID).TypeList.Contains(skillType))
            {
                skillMap[skillType].Add(skillData.ID);
            }
        }

        return skillMap;
    }

    public Dictionary<int, List<string>> GetEquipSkillsMap(List<string> skillIDList, int skillType)
    {
        // Applies the same filter as the overload above, taking the IDs from a plain list instead
        // of the values of a skill-data map.
        var skillMap = new Dictionary<int, List<string>>() { { skillType, new List<string>() } };
        foreach (var skillID in skillIDList)
        {
            if (!IsBasicSkill(skillID) && GetSkillInfoByID(skillID).TypeList.Contains(skillType))
            {
                skillMap[skillType].Add(skillID);
            }
        }

        return skillMap;
    }

    public void GetMartialSkillInfos(int martialType, List<MartialSkillInfo> martialSkillInfos)
    {
        // Only cached skills are scanned. Basic skills are skipped, and the rest are appended to
        // the caller's list when their TypeList contains martialType.
        foreach (var martialInfo in mMartialInfoMap.Values)
        {
            if (!IsBasicSkill(martialInfo.ID))
            {
                if (martialInfo.TypeList.Contains(martialType))
                {
                    martialSkillInfos.Add(martialInfo);
                }
            }
        }
    }

    public MartialSkillRankData GetSkillRankData(int rank)
    {
        // Ranks past the end of the table fall back to the last entry, e.g. with five entries,
        // rank 7 returns index 4.
        if (rank < mGameData.SkillRankDataArray.Length)
        {
            return mGameData.SkillRankDataArray[rank];
        }
        else
        {
            return mGameData.SkillRankDataArray[mGameData.SkillRankDataArray.Length - 1];
        }
    }

    public string GetSkillRankName(int rank)
    {
        // Unlike GetSkillRankData, this indexes the rank table directly with no fallback to the
        // last entry.
        return Singleton<LocalizationManager>.Instance.GetText(mGameData.SkillRankDataArray[rank].NameID);
    }

    public int GetMaxSkillLevel()
    {
        // The last rank's MaxLevel is taken as the level cap, which matches GetSkillRankByLevel
        // only if MaxLevel rises along the table.
        return mGameData.SkillRankDataArray[mGameData.SkillRankDataArray.Length - 1].MaxLevel;
    }

    /// <summary>
    /// 获取对应关口信息
    /// </summary>
    public MartialChokepointInfo GetChokepointInfo(int chokepointLevel)
    {
        return mGameData.ChokepointInfos[chokepointLevel];
    }

    public int GetTypeByWeaponType(int weaponType)
    {
        // A weapon type not in the map yields 0, because TryGetValue leaves the out value at its
        // default.
        mGameData.WeaponSkillMap.TryGetValue(weaponType, out int skillType);
        return skillType;
    }

    /// <summary>
    /// 获取技能对应的品阶
    /// </summary>
    public int GetSkillRankByLevel(int level)
    {
        // Returns the first rank whose MaxLevel is at least level. With MaxLevels 10, 20 and 30,
        // level 15 gives rank 1 and level 10 gives rank 0. A level above every MaxLevel, such as
        // 40, finds no match and returns the starting value 0.
        int rank = 0;
        for (int i = 0; i < mGameData.SkillRankDataArray.Length; i++)
        {
            if (level <= mGameData.SkillRankDataArray[i].MaxLevel)
            {
                rank = i;
                break;
            }
        }
        return rank;
    }

    public bool IsBasicSkill(string skillID)
    {
        // A skill is basic when it is the BasicSkill of at least one type in its own TypeList. The
        // skill is resolved through GetSkillInfoByID, so this check may read it from disk.
        foreach (var skillType in GetSkillInfoByID(skillID).TypeList)
        {
            if (mGameData.SkillTypeInfoMap[skillType].BasicSkill.ID.Equals(skillID))
            {
                return true;
            }
        }
        return false;
    }

    public MartialSkillData GetDefaultBasicMartialSkill(int skillType)
    {
        // Gives the type's BasicSkill entry from game data, whose ID is what IsBasicSkill compares
        // against.
        return mGameData.SkillTypeInfoMap[skillType].BasicSkill;
    }
    #endregion

    #region 计算

    /// <summary>
    /// 施加内功特效
    /// </summary>
    public void ApplyEnforceEffect(BattleEntity self, BattleEntity target, int mpCost, BattleActionResultData resultData, bool checkReturnDamage)
    {
        int mp = self.mChr.GetCurrentValue(CharacterPropertyType.MP);

        // The caster's MP is lowered by mpCost and written back as the raw stat. The lowered
        // value, not the starting one, feeds the return-damage formula below.
        mp -= mpCost;
        self.mChr.SetStatRawValue(CharacterPropertyType.MP, mp);
        // Only a positive cost notifies modifiers. For each of the caster's modifiers whose info
        // has RemoveAfterCombat, every instance ID in its list fires ModifierCostMP with a pooled
        // context carrying the modifier, the caster and the cost, and that context is recycled
        // right after the event.
        if (mpCost > 0 && self.mChr.ModifierIDMap != null)
        {
            foreach (var pair in self.mChr.ModifierIDMap)
            {
                ModifierInfo modifierInfo = SingletonMonoBehaviour<ModifierModel>.Instance.GetModifierInfoByID(pair.Key);
                if (modifierInfo.HasFlag(ModifierFlags.RemoveAfterCombat))
                {
                    foreach (var modifierID in pair.Value)
                    {
                        Modifier modifier = SingletonMonoBehaviour<ModifierModel>.Instance.GetModifier(modifierID);
                        Context context = SingletonMonoBehaviour<ContextModel>.Instance.GetContext();
                        context.SetObjectArg(ContextArgType.Modifier, modifier);
                        context.SetObjectArg(ContextArgType.TriggerBattleEntity, self);
                        context.SetIntArg(ContextArgType.CostMP, mpCost);
                        SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.ModifierCostMP, context);
                        SingletonMonoBehaviour<ContextModel>.Instance.Recycle(context);
                    }
                }
            }
        }

        // The grade of the skill equipped in slot 0 picks the scale factor, and with nothing there
        // Grade4 is used. The table is indexed by Grade4 minus the grade, so Grade4 reads index 0
        // and each lower grade value reads one index further.
        int grade = (int)SkillGradeEnum.Grade4;
        if (self.mChr.EquipMartialSkillMap.TryGetValue(0, out string id))
        {
            grade = GetSkillInfoByID(id).Grade;
        }
        float enforceFactor = mGameData.EnforceFactorTable[(int)SkillGradeEnum.Grade4 - grade];
        // Both damage parts are scaled and rounded up with CeilToInt.
        resultData.PhysicalDamage = Mathf.CeilToInt(resultData.PhysicalDamage * enforceFactor);
        resultData.ForceDamage = Mathf.CeilToInt(resultData.ForceDamage * enforceFactor);

        int targetCurrentMP = target.mChr.GetCurrentValue(CharacterPropertyType.MP);
        // Integer division applies on both sides: caster MP 400 against target MP 1800 gives
        // 400/20 - 1800/45 = 20 - 40 = -20. Only a negative value leads to any backlash, and only
        // when checkReturnDamage is set.
        int returnDamage = (mp) / 20 - (targetCurrentMP) / 45;
        if (returnDamage < 0 && checkReturnDamage) //自身消耗内力字段为负
        {
            ItemData weapon = self.mChr.GetWeapon();
            // Backlash is considered only when the caster holds no weapon, or one whose EquipType
            // property equals 2.
            if (weapon == null || weapon.GetProperty(ItemProperty.EquipType) == 2) //手持空手判断
            {
                int selfLevel = self.mChr.GetMartialSkillEffectiveLevel((int)MartialSkillType.Force);
                int targetLevel = target.mChr.GetMartialSkillEffectiveLevel((int)MartialSkillType.Force);
                // The caster's effective Force level plus a random bonus from 0 up to below
                // selfLevel/3 must still fall short of the target's. For selfLevel under 3 the
                // bonus range is 0 to 0, so the plain levels are compared.
                if ((selfLevel + UnityEngine.Random.Range(0, selfLevel / 3)) < targetLevel)
                {
                    returnDamage = -returnDamage;
                    // The backlash is made positive, and the caster takes four times it as Fanzhen
                    // damage, e.g. -20 becomes 20 and the caster loses 80.
                    int damage = returnDamage * 4;
                    self.RecieveDamage(damage, BattleDamageType.Fanzhen);
                    for (int i = 0; i < 4; i++)
                    {
                        // The text tier is the first i for which returnDamage is below 200 * 2^i,
                        // i.e. thresholds of 200, 400, 800 and 1600, so 20 picks entry 0 and 500
                        // picks entry 2. At 1600 or more, the i == 3 branch picks entry 4, so
                        // BattleForceDamage needs at least five entries, and every path through
                        // the loop returns.
                        if (returnDamage < (200f * Math.Pow(2d, i)))
                        {
                            string desc = Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleForceDamage[i]);
                            BattleManager.Instance.AppendBattleDescAfterHit(desc);
                            return;
                        }
                        if (i == 3)
                        {
                            string desc = Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleForceDamage[i + 1]);
                            BattleManager.Instance.AppendBattleDescAfterHit(desc);
                            return;
                        }
                    }
                }
            }
        }
    }

    public BattleActionResultData DoDamage(BattleEntity attackEntity, BattleEntity targetEntity, BattleActionResultData resultData)
    {
        // The attacker's current action supplies the skill data, the move and the body part. The
        // skill's language data must have a child entry keyed by the move ID, because hitDesc is
        // read from it before any damage changes.
        MartialSkillData attackSkillData = attackEntity.CurrentAction.AtkMartialData;
        MartialMovesInfo movesInfo = attackEntity.CurrentAction.AtkMovesInfo;
        MartialSkillInfo skillInfo = GetSkillInfoByID(attackSkillData.ID);

        using (Zstring.Block())
        {
            StringBuilder sb = Util.GetStringBuilder();
            string hitDesc = skillInfo.GetLanguageData().ChildMap[movesInfo.ID.ToZstring()].GetText("HitDesc");

            // TotalDamage before any change is kept for the OriginDamage trigger argument.
            // returnHP sums the MP drained by effects, and returnDamage holds reflected damage;
            // both are shown in the summary text.
            int originalDamage = resultData.TotalDamage;
            int returnHP = 0;
            int returnDamage = 0;

            // 免疫
            if (targetEntity.mChr.CheckModifierState(ModifierState.Invulnerable))
            {
                // An invulnerable target has both damage parts set to 0 and skips the whole else
                // branch; the trigger block after it still runs.
                string immuneDesc = Singleton<LocalizationManager>.Instance.GetText(ConstText.NoneDamageText);
                BattleManager.Instance.AppendBattleDesc(immuneDesc);
                EventDispatcher.Broadcast("Battle.AddHurt0", targetEntity.ID, "免疫");
                resultData.PhysicalDamage = 0;
                resultData.ForceDamage = 0;
            }
            else
            {
                if (targetEntity.mChr.CheckModifierState(ModifierState.Busy))
                {
                    // Being hit clears the target's Busy state before any damage is worked out.
                    targetEntity.mChr.RemoveState(ModifierState.Busy);
                }
                var typeInfo = GetSkillTypeInfo(movesInfo.SkillType);
                // When the move's skill type names a related stat, both parts are scaled by the
                // attacker's current value of that stat as a percent and truncated, e.g. 200
                // damage with a value of 120 gives 240. A value of -1 means no scaling.
                if (typeInfo.RelatedDamage != -1)
                {
                    int actual = attackEntity.mChr.GetCurrentValue((CharacterPropertyType)typeInfo.RelatedDamage);
                    resultData.PhysicalDamage = (int)(resultData.PhysicalDamage * actual * 0.01f);
                    resultData.ForceDamage = (int)(resultData.ForceDamage * actual * 0.01f);
                }
                // 武功附加效果
                if (skillInfo.AttackEffectList != null && skillInfo.AttackEffectList.Count > 0)
                {
                    // One attack effect is picked at random. Its numbers count only when it
                    // returns a non-empty description: the extra damage always goes to the
                    // physical part, and any extra MP drain is taken from the target's MP and
                    // added to returnHP.
                    var randomAttackEffect = skillInfo.AttackEffectList.GetRandomValue();
                    (string desc, int extraDamage, int extraReturnHP) = randomAttackEffect.ApplyAttackEffect(attackEntity, targetEntity, resultData, skillInfo.ID, movesInfo.ID);
                    if (!string.IsNullOrEmpty(desc))
                    {
                        resultData.PhysicalDamage += extraDamage;
                        if (extraReturnHP > 0)
                        {
                            returnHP += extraReturnHP;
                            targetEntity.mChr.ChangeStatRawValue(CharacterPropertyType.MP, -extraReturnHP);
                        }
                        BattleManager.Instance.AppendBattleDesc(desc);
                    }
                }

                // 武器效果
                ItemData weaponData = attackEntity.mChr.GetWeapon();
                // The equipped weapon's effect follows the same rule as the skill effect: extra
                // damage and MP drain count only with a non-empty description.
                if (weaponData != null)
                {
                    (string desc, int extraDamage, int extraReturnHP) = weaponData.ApplyAttackEffect(attackEntity, targetEntity, resultData);
                    if (!string.IsNullOrEmpty(desc))
                    {
                        resultData.PhysicalDamage += extraDamage;
                        if (extraReturnHP > 0)
                        {
                            returnHP += extraReturnHP;
                            targetEntity.mChr.ChangeStatRawValue(CharacterPropertyType.MP, -extraReturnHP);
                        }
                        BattleManager.Instance.AppendBattleDesc(desc);
                    }
                }

                // 暴击
                if (resultData.Result.CheckFlag(BattleActionResult.Critical))
                {
                    // CritHitDamage is a percent multiplier on both parts, e.g. 150 turns 100 into
                    // 150, and the result is truncated.
                    int critDamage = attackEntity.mChr.GetCurrentValue(CharacterPropertyType.CritHitDamage);
                    resultData.PhysicalDamage = (int)(resultData.PhysicalDamage * (critDamage * 0.01f));
                    resultData.ForceDamage = (int)(resultData.ForceDamage * (critDamage * 0.01f));
                    string criticalDesc = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.CriticalText), (Zstring)critDamage);
                    BattleManager.Instance.AppendBattleDesc(criticalDesc);
                    EventDispatcher.Broadcast("Battle.AddHurt0", attackEntity.ID, Singleton<LocalizationManager>.Instance.GetText(ConstText.CriticalFloatingText));
                }

                // 虚弱
                if (attackEntity.mChr.CheckModifierState(ModifierState.Weak))
                {
                    // A weak attacker deals half and a weak target takes double. When both are
                    // weak the two steps cancel apart from truncation, e.g. 101 becomes 50 and
                    // then 100.
                    resultData.PhysicalDamage /= 2;
                    resultData.ForceDamage /= 2;
                }
                if (targetEntity.mChr.CheckModifierState(ModifierState.Weak))
                {
                    resultData.ForceDamage *= 2;
                    resultData.PhysicalDamage *= 2;
                }

                // 平衡
                if (targetEntity.mChr.CheckModifierState(ModifierState.BalanceDamage))
                {
                    // Balanced damage replaces both parts with half of TotalDamage each, so a
                    // TotalDamage of 101 gives 50 and 50.
                    int val = resultData.TotalDamage / 2;
                    resultData.PhysicalDamage = val;
                    resultData.ForceDamage = val;
                }

                // 护甲
                if (!attackEntity.mChr.CheckModifierState(ModifierState.IgnoreDefence) && !movesInfo.CheckAttackType(MartialMovesAttackType.SpecialAttack))
                {
                    // Defence divides damage by 1 + def/1000, so def 500 turns 300 into 200 and
                    // def 0 leaves it unchanged. This step is skipped when the attacker ignores
                    // defence or the move is a special attack.
                    int targetDef = targetEntity.mChr.GetCurrentValue(CharacterPropertyType.Def);
                    resultData.PhysicalDamage = (int)(resultData.PhysicalDamage * 1d / (1d + targetDef * 0.001d));
                    int targetForceDef = targetEntity.mChr.GetCurrentValue(CharacterPropertyType.ForceDef);
                    resultData.ForceDamage = (int)(resultData.ForceDamage * 1d / (1d + targetForceDef * 0.001d));
                }

                // 部位减伤
                resultData.PhysicalDamage = (int)(resultData.PhysicalDamage * attackEntity.CurrentAction.AttackBodyPart.DamageFactor);
                // Like the physical part above it, the force part is scaled by the struck body
                // part's DamageFactor and truncated.
                resultData.ForceDamage = (int)(resultData.ForceDamage * attackEntity.CurrentAction.AttackBodyPart.DamageFactor);
                // 扣血
                if (resultData.PhysicalDamage > 0)
                {
                    // Each part is dealt separately with its own damage type, and only when
                    // positive, so a part brought to 0 produces no hit.
                    targetEntity.RecieveDamage(resultData.PhysicalDamage, BattleDamageType.WaiGong);
                }
                if (resultData.ForceDamage > 0)
                {
                    targetEntity.RecieveDamage(resultData.ForceDamage, BattleDamageType.NeiGong);
                }

                //反伤
                int damageRetrun = targetEntity.mChr.GetCurrentValue(CharacterPropertyType.DamageReturn);
                // DamageReturn is a percent of the final TotalDamage sent back to the attacker as
                // Return damage, e.g. 20 with a total of 250 reflects 50.
                if (damageRetrun > 0)
                {
                    returnDamage = (int)(damageRetrun * resultData.TotalDamage * 0.01f);
                    attackEntity.RecieveDamage(returnDamage, BattleDamageType.Return);
                }

                //文本描述
                int maxHealth = targetEntity.mChr.GetMaxValue(CharacterPropertyType.HP);
                if (resultData.PhysicalDamage > 0)
                {
                    // The move's own hit text is used when it has one. Otherwise a generic text is
                    // chosen from the move's damage type and the damage as a fraction of the
                    // target's max HP.
                    if (string.IsNullOrEmpty(hitDesc))
                    {
                        var descID = SingletonMonoBehaviour<BattleModel>.Instance.GetDamageTypeDesc(movesInfo.DamageType, (resultData.TotalDamage * 1d) / maxHealth);
                        hitDesc = Singleton<LocalizationManager>.Instance.GetText(descID);
                    }

                    BattleManager.Instance.AppendBattleDesc(hitDesc);
                }

                // ForceEffect is checked before ForceResist, so at most one of the two texts
                // appears. Each picks a random text from the pool for moves of type Hidden or from
                // the general pool. The resist text appears only when no special force effect was
                // triggered, and it also floats the resist label over the target.
                if (resultData.Result.CheckFlag(BattleActionResult.ForceEffect))
                {
                    if (movesInfo.SkillType != (int)MartialSkillType.Hidden)
                    {
                        int index = UnityEngine.Random.Range(0, ConstText.BattleForceAtk.Length);
                        string forceText = Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleForceAtk[index]);
                        BattleManager.Instance.AppendBattleDesc(forceText);
                    }
                    else
                    {
                        int index = UnityEngine.Random.Range(0, ConstText.BattleHiddenForceAtk.Length);
                        string forceText = Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleHiddenForceAtk[index]);
                        BattleManager.Instance.AppendBattleDesc(forceText);
                    }
                }
                else if (resultData.Result.CheckFlag(BattleActionResult.ForceResist) && !resultData.SpecialForceTriggered)
                {
                    if (movesInfo.SkillType != (int)MartialSkillType.Hidden)
                    {
                        int index = UnityEngine.Random.Range(0, ConstText.BattleForceDefence.Length);
                        string forceText = Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleForceDefence[index]);
                        BattleManager.Instance.AppendBattleDesc(forceText);
                    }
                    else
                    {
                        int index = UnityEngine.Random.Range(0, ConstText.BattleHiddenForceDefence.Length);
                        string forceText = Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleHiddenForceDefence[index]);
                        BattleManager.Instance.AppendBattleDesc(forceText);
                    }
                    string floatingText = Singleton<LocalizationManager>.Instance.GetText(SingletonMonoBehaviour<BattleModel>.Instance.mGameData.ForceResistTextID);
                    EventDispatcher.Broadcast("Battle.AddHurt0", targetEntity.ID, floatingText);
                }

                // The pooled builder starts from the generic damage text and then collects the
                // MP-drain and reflection lines.
                sb.Clear();
                sb.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.DamageText));

                //额外描述
                int DamageReduce = 0;
                // DamageReduce lowers only the injury values below, not the HP loss already dealt,
                // and it is ignored when the target has IgnoreDamageReduce.
                if (!targetEntity.mChr.CheckModifierState(ModifierState.IgnoreDamageReduce))
                {
                    DamageReduce = targetEntity.mChr.GetCurrentValue(CharacterPropertyType.DamageReduce);
                }

                if (resultData.PhysicalDamage > 0 && !string.IsNullOrEmpty(resultData.InjuryID))
                {
                    // Injury scales with damage against max HP: 100 physical damage, DamageReduce
                    // 0 and max HP 1000 give 100 * 80 / 100 / 1000 * 100000 = 8000. Physical
                    // injury needs an InjuryID on the result, while force damage always adds to
                    // the "neishang" injury.
                    var injuryValue = (int)(resultData.PhysicalDamage * 80f / (100 + DamageReduce) / maxHealth * 100000);
                    targetEntity.mChr.AddInjury(resultData.InjuryID, injuryValue);
                }

                if (resultData.ForceDamage > 0)
                {
                    var injuryValue = (int)(resultData.ForceDamage * 80f / (100 + DamageReduce) / maxHealth * 100000);
                    targetEntity.mChr.AddInjury("neishang", injuryValue);
                }

                if (returnHP > 0)
                {
                    // The drained MP floats over the target and is also appended to the summary;
                    // reflected damage goes on a line of its own.
                    EventDispatcher.Broadcast("Battle.AddHurt1", targetEntity.ID, "<color=#00ffff>-{0}</color>", returnHP);
                    sb.Append((string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleLostMP), (Zstring)returnHP));
                }
                if (returnDamage > 0)
                {
                    sb.Append("\n");
                    sb.Append((string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleReturnDamage), (Zstring)returnDamage));
                }
                BattleManager.Instance.AppendBattleDesc(sb.ToString());

                // The target's remaining HP as a whole percent picks the closing status text, e.g.
                // 0.456 normalized gives 45.
                int healthPct = (int)(targetEntity.mChr.GetStat(CharacterPropertyType.HP).CurrentValueNormalized * 100f);
                int statusTextID = SingletonMonoBehaviour<BattleModel>.Instance.GetDamageStatusDesc(healthPct);
                BattleManager.Instance.AppendBattleDesc(Singleton<LocalizationManager>.Instance.GetText(statusTextID));
            }
            //触发器使用的数据刷新
            var context = SingletonMonoBehaviour<ContextModel>.Instance.GetContext();
            // This block runs for every hit, invulnerable or not. The attacker is the trigger
            // entity for the move and crit events. The same context is then switched to the target
            // for the be-damaged event, so the attacker-side events must fire first. Damage is the
            // final TotalDamage and OriginDamage the value before all changes.
            context.SetObjectArg(ContextArgType.TriggerBattleEntity, attackEntity);
            context.SetObjectArg(ContextArgType.CasterBattleEntity, attackEntity);
            context.SetObjectArg(ContextArgType.TargetBattleEntity, targetEntity);
            context.SetIntArg(ContextArgType.Damage, resultData.TotalDamage);
            context.SetIntArg(ContextArgType.OriginDamage, originalDamage);
            if (resultData.Result.CheckFlag(BattleActionResult.Critical)) //暴击
            {
                SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesCrit, context);
                SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesCrit, context);
            }
            SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesDamage, context);
            SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesDamage, context);

            context.SetObjectArg(ContextArgType.TriggerBattleEntity, targetEntity);
            SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntityBeDamaged, context);

            SingletonMonoBehaviour<ContextModel>.Instance.Recycle(context);
            // The pooled context and builder are both returned to their pools before the caller's
            // own result object is handed back.
            Util.RecycleStringBuiler(sb);

            return resultData;
        }
    }

    public void DoModifierDamage(BattleEntity targetEntity, Modifier modifier, int damage, BattleDamageType damageType)
    {

        StringBuilder sb = Util.GetStringBuilder();
        // Modifier damage goes through only the defence step of DoDamage. WaiGong is reduced by
        // Def and NeiGong by ForceDef with the same 1 + def/1000 divisor, and any other damage
        // type passes through unchanged.
        switch (damageType)
        {
            case BattleDamageType.WaiGong:
                {
                    int targetDef = targetEntity.mChr.GetCurrentValue(CharacterPropertyType.Def);
                    damage = (int)(damage * 1d / (1d + targetDef * 0.001d));
                }
                break;
            case BattleDamageType.NeiGong:
                {
                    int targetForceDef = targetEntity.mChr.GetCurrentValue(CharacterPropertyType.ForceDef);
                    damage = (int)(damage * 1d / (1d + targetForceDef * 0.001d));
                }
                break;
        }

        if (damage > 0)
        {
            // Only positive damage is dealt, and it is doubled after defence when the target is
            // weak, e.g. 300 against Def 500 gives 200, then 400.
            if (targetEntity.mChr.CheckModifierState(ModifierState.Weak))
            {
                damage *= 2;
            }

            targetEntity.RecieveDamage(damage, damageType);
        }

        //触发器描述
        string effectDesc = SingletonMonoBehaviour<ModifierModel>.Instance.GetModifierInfoByID(modifier.InfoID).GetEffectDesc();
        // A non-empty effect text from the modifier's info heads the record on its own line.
        if (effectDesc.Length > 0)
        {
            sb.Append(effectDesc);
            sb.Append("\n");
        }
        //文本描述
        sb.Append(Singleton<LocalizationManager>.Instance.GetText(ConstText.SelfRoundSpecialDamageText));
        // The Attacker placeholder is filled with the damaged entity's own name, and SpecialDamage
        // with the final value of damage, which is shown even when nothing was dealt.
        string attackerName = targetEntity.mChr.GetName();
        sb.ReplaceParam("Attacker", attackerName);
        sb.ReplaceParam("SpecialDamage", damage.ToZstring());
        //攻击特效目前使用触发器文本，Buff伤害使用单独的文本显示触发器描述和Buff的消息文本
        EventDispatcher.Broadcast("Battle.AddRecord", sb.ToString());
        Util.RecycleStringBuiler(sb);
    }

    /// <summary>
    /// 获取武功对应攻击类型的名称
    /// </summary>
    public string GetMovesTargetName(int type)
    {
        // Move target types index the name-ID array directly.
        return Singleton<LocalizationManager>.Instance.GetText(mGameData.MovesTargetNameArray[type]);
    }

    /// <summary>
    /// 属性数值越高，需求属性对应的伤害越高，越难触发
    /// </summary>
    public int CalcMoveDamage(int attack, int factor, int damageFactor)
    {
        // reqAttack is attack scaled by factor as a percent. The multiplier 2*ln(150 + reqAttack)
        // - 8.5 grows slowly and is capped at 8, which is reached once 150 + reqAttack is about
        // 3828. With attack 100, factor 100 and damageFactor 10: reqAttack is 100, the multiplier
        // is 2*ln(250) - 8.5 ≈ 2.54, the base is 10 + 100*0.001*10 = 11, and the result is
        // (int)27.97 = 27.
        float reqAttack = attack * factor * 0.01f;
        return (int)(Mathf.Min(2 * Mathf.Log(150 + reqAttack, Mathf.Exp(1)) - 8.5f, 8) * (damageFactor + reqAttack * 0.001f * damageFactor));
    }

    /// <summary>
    /// 防守方dp越大，命中概率越低
    /// </summary>
    /// <param name="baseHitChance">武功基础命中</param>
    public float CalcMoveHit(int ap, int dp, float baseHitChance, float min = 0.1f, float max = 1f)
    {
        // The chance is the (ap + 100)/(dp + 100) ratio times baseHitChance as a percent, clamped
        // to [min, max], and a Random.value roll is then subtracted. A positive result means the
        // roll fell under the chance. For example, ap 100, dp 300 and base 80 give 200/400 * 0.8 =
        // 0.4.
        return Mathf.Clamp((ap + 100f) / (dp + 100f) * baseHitChance * 0.01f, min, max) - UnityEngine.Random.value;
    }

    public float CalcMoveHit2(int ap, int dp, float min = 0.1f, float max = 1f)
    {
        // The chance is 1 - (dp + 100)/(ap + 100), clamped and reduced by a random roll. ap 300
        // and dp 100 give 1 - 200/400 = 0.5. Whenever dp is at least ap the raw value is 0 or
        // below, and the clamp lifts it to min.
        return Mathf.Clamp(1 - (dp + 100f) / (ap + 100f), min, max) - UnityEngine.Random.value;
    }
    #endregion

    #region 保存数据
    public void SaveMartialInfo(string martialID)
    {
        // Resolves the ID through the cache, reading from disk if needed, then saves through the
        // overload below.
        var info = GetSkillInfoByID(martialID);
        SaveMartialInfo(info);
    }

    public void SaveMartialInfo(MartialSkillInfo martialSkillInfo)
    {
        // Saving also reorders the in-memory definition: TypeList is sorted ascending and each
        // normal-move list is ordered by move level, so index-based GetMoves follows level order
        // after a save. Every ID in those lists must resolve through GetMovesInfo for the
        // comparison.
        martialSkillInfo.TypeList.Sort();
        foreach (var pair in martialSkillInfo.NormalMovesListMap)
        {
            pair.Value.Sort((movesID1, movesID2) =>
            {
                var move1 = martialSkillInfo.GetMovesInfo(movesID1);
                var move2 = martialSkillInfo.GetMovesInfo(movesID2);
                return move1.Level.CompareTo(move2.Level);
            });
        }

        // The definition goes back to the same key/key path LoadSkillInfoByID reads. Its texts are
        // saved separately, and only when language data is attached.
        string subPath = MartialInfoPath + martialSkillInfo.ID + "/" + martialSkillInfo.ID;
        Singleton<DataManager>.Instance.Save(subPath, martialSkillInfo, DataType.Game);
        if (martialSkillInfo.GetLanguageData() != null)
        {
            Singleton<LocalizationManager>.Instance.SaveLanguageData((int)LocalizationType.Martial, martialSkillInfo.ID, martialSkillInfo.GetLanguageData());
        }
        Debug.Log("武功[" + martialSkillInfo.ID + "]保存完成");
    }

    public void SaveAllMartialInfos()
    {
        // Only cached skills are written; a skill on disk that was never loaded is left untouched.
        foreach (var info in mMartialInfoMap.Values)
        {
            SaveMartialInfo(info);
        }
        Debug.Log("所有武功保存完成");
    }
    #endregion

    public MartialSkillInfo AddMartialSkill()
    {
        // The new ID is "martial" plus the current cache size, e.g. 12 cached skills give
        // "martial12". If that key is already in mMartialInfoMap, the Add there throws.
        int index = mMartialInfoMap.Count;
        MartialSkillInfo martialSkillInfo = new MartialSkillInfo()
        {
            ID = "martial" + index
        };

        var dictionary = new Dictionary<string, string>();
        for (MartialTexts i = MartialTexts.Name; i < MartialTexts.Max; ++i)
        {
            // Each text slot from Name up to Max gets a placeholder built from the slot's
            // ToChinese() label and the new ID. The language data is registered in the
            // localization map under that ID so lookups work before any save.
            dictionary.Add(i.FastToString((int)i), i.ToChinese() + martialSkillInfo.ID);
        }

        LanguageData martialLanguageData = new LanguageData
        {
            ID = martialSkillInfo.ID,
            Type = (int)LocalizationType.Martial,
            Map = dictionary,
            ChildMap = new Dictionary<string, LanguageData>(),
        };
        martialSkillInfo.SetLanguageData(martialLanguageData);
        Singleton<LocalizationManager>.Instance.mTextMap[(int)LocalizationType.Martial].Add(martialLanguageData.ID, martialLanguageData);

        // All collections start empty for an editor to fill, and nothing is written to disk until
        // SaveMartialInfo.
        martialSkillInfo.TypeList = new List<int>();
        martialSkillInfo.NormalMovesListMap = new Dictionary<int, List<int>>();
        martialSkillInfo.ActiveMovesListMap = new Dictionary<int, List<int>>();
        martialSkillInfo.PassiveMovesListMap = new Dictionary<int, List<int>>();
        martialSkillInfo.MovesInfoMap = new Dictionary<int, MartialMovesInfo>();

        martialSkillInfo.Properties = new Dictionary<string, int>();

        mMartialInfoMap.Add(martialSkillInfo.ID, martialSkillInfo);

        return martialSkillInfo;
    }

    public void AddBasicAnims(string martialID, bool specialAnim = false)
    {
        var skillInfo = GetSkillInfoByID(martialID);
        if (skillInfo != null)
        {
            if (skillInfo.AnimInfoMap == null)
            {
                skillInfo.AnimInfoMap = new Dictionary<int, AvatarAnimInfo>();
            }
            // Animations are added only when the skill has none yet; a skill that already has
            // animations is left alone.
            if (skillInfo.AnimInfoMap.Count == 0)
            {
                int mainType = 0;
                // The main type is the first of the skill's types from Dodge upward. Nothing is
                // added unless this search leaves mainType above 0.
                for (int i = (int)MartialSkillType.Dodge; i < (int)MartialSkillType.Count; i++)
                {
                    if (skillInfo.TypeList.Contains(i))
                    {
                        mainType = i;
                        break;
                    }
                }
                if (mainType > 0)
                {
                    skillInfo.CommonAnimIDMap = new Dictionary<int, int>();
                    MartialSkillInfo animSkillInfo;
                    // Clip names come from the skill itself when specialAnim is set, and otherwise
                    // from the basic skill of the main type. For example, ID "abc" with Idle gives
                    // "abc_idle".
                    if (specialAnim)
                    {
                        animSkillInfo = skillInfo;
                    }
                    else
                    {
                        string martialSkillID = GetBasicMartialSkillID(mainType);
                        animSkillInfo = GetSkillInfoByID(martialSkillID);
                    }
                    for (AvatarAnimType i = AvatarAnimType.Idle; i < AvatarAnimType.Max; i++)
                    {
                        AvatarAnimInfo avatarAnim = skillInfo.AddAnim();
                        avatarAnim.Name = i.ToChinese();
                        avatarAnim.ClipName = animSkillInfo.ID + "_" + i.ToString().ToLower();
                        skillInfo.CommonAnimIDMap[(int)i] = avatarAnim.ID;
                        // One animation is added for each AvatarAnimType from Idle up to Max and
                        // mapped by its type, and at Idle the same animation ID is also mapped to
                        // Standby.
                        if (i == AvatarAnimType.Idle)
                        {
                            skillInfo.CommonAnimIDMap[(int)AvatarAnimType.Standby] = avatarAnim.ID;
                        }
                    }
                }
            }
        }
    }

    public bool SetMartialID(string oldID, string newID)
    {
        var martialSkillInfo = GetSkillInfoByID(oldID);
        // The rename goes ahead only when newID resolves to nothing in the cache or on disk.
        // Otherwise it logs, changes nothing and returns false.
        if (GetSkillInfoByID(newID) == null)
        {
            // The skill and its language data take the new ID, and the localization entry in text
            // map slot 1 moves from the old key to the new one.
            martialSkillInfo.ID = newID;
            martialSkillInfo.GetLanguageData().ID = newID;
            Singleton<LocalizationManager>.Instance.mTextMap[1].Remove(oldID);
            Singleton<LocalizationManager>.Instance.mTextMap[1].Add(newID, martialSkillInfo.GetLanguageData());

            // The new key is added before SaveMartialInfo(newID) runs, because that call looks the
            // skill up by newID and would otherwise go to disk. The old directory is deleted only
            // after the new file is written.
            mMartialInfoMap.Add(newID, martialSkillInfo);
            mMartialInfoMap.Remove(oldID);
            SaveMartialInfo(newID);
            Singleton<DataManager>.Instance.DeleteDir(MartialInfoPath + oldID, DataType.Game);

            //修正人物的武功key
            foreach (var chrInfo in SingletonMonoBehaviour<CharacterModel>.Instance.mChrInfoMap.Values)
            {
                // For every character definition, an owned-skill entry is moved to the new key
                // with its data ID updated. Equip slots holding oldID are gathered first and
                // rewritten after the key loop, so the enumeration is not disturbed. A character
                // is saved only when something changed.
                bool needSave = false;
                if (chrInfo.MartialSkillMap.TryGetValue(oldID, out var skillData))
                {
                    needSave = true;
                    chrInfo.MartialSkillMap.Remove(oldID);
                    skillData.ID = newID;
                    chrInfo.MartialSkillMap[newID] = skillData;
                }
                var keyList = ListPool<int>.Get();
                foreach (var equipSkillType in chrInfo.EquipMartialSkillMap.Keys)
                {
                    if (chrInfo.EquipMartialSkillMap[equipSkillType].Equals(oldID))
                    {
                        needSave = true;
                        keyList.Add(equipSkillType);
                    }
                }
                foreach (var key in keyList)
                {
                    chrInfo.EquipMartialSkillMap[key] = newID;
                }
                ListPool<int>.Recycle(keyList);
                if (needSave)
                {
                    SingletonMonoBehaviour<CharacterModel>.Instance.SaveChrInfo(chrInfo);
                }
            }

            //修正武功信息
            foreach (var info in mMartialInfoMap.Values)
            {
                // Each cached skill is then checked: texts in its move language entries keyed by
                // oldID, and a prerequisite keyed by oldID, are moved to newID. The skill is saved
                // only when one of them moved.
                bool needSave = false;
                foreach (var childLanguageData in info.GetLanguageData().ChildMap.Values)
                {
                    if (childLanguageData.Map.ContainsKey(oldID))
                    {
                        needSave = true;
                        childLanguageData.Map[newID] = childLanguageData.Map[oldID];
                        childLanguageData.Map.Remove(oldID);
                    }
                }

                //如果对技能有前置要求
                if (info.PrerequisiteMap != null && info.PrerequisiteMap.ContainsKey(oldID))
                {
                    needSave = true;
                    info.PrerequisiteMap[newID] = info.PrerequisiteMap[oldID];
                    info.PrerequisiteMap.Remove(oldID);
                }

                if (needSave)
                {
                    SaveMartialInfo(info);
                }
            }

            return true;
        }
        else
        {
            Debug.Log("武功[" + newID + "]已存在");
            return false;
        }
    }

    public void SetGrade(string skillID, int grade)
    {
        // An unknown skill ID leaves everything unchanged, and the new grade stays in memory until
        // the skill is saved.
        var martialSkillInfo = GetSkillInfoByID(skillID);
        if (martialSkillInfo != null)
        {
            martialSkillInfo.Grade = grade;
        }
    }

    /// <summary>
    /// 新增武功招式
    /// </summary>
    public MartialMovesInfo AddMoves(string martialSkillID, MartialMovesType type)
    {
        var martialSkillInfo = GetSkillInfoByID(martialSkillID);
        if (martialSkillInfo != null)
        {
            // The move ID is taken from NextMovesID, which is then incremented and never lowered
            // in this class, so IDs within one skill stay distinct even after RemoveMoves.
            MartialMovesInfo movesInfo = new MartialMovesInfo
            {
                ID = martialSkillInfo.NextMovesID++,
                MovesType = type,
                Level = 0,
                BodyParts = new List<int>()
            };

            LanguageData movesLanguageData = new LanguageData
            {
                ID = movesInfo.ID.ToString(),
                Map = new Dictionary<string, string>()
            };
            // The Name text gets a placeholder of a fixed label plus the move ID, and every other
            // text slot up to Max starts empty.
            for (MartialMoveTexts mmt = MartialMoveTexts.Name; mmt < MartialMoveTexts.Max; ++mmt)
            {
                if (mmt == MartialMoveTexts.Name)
                {
                    movesLanguageData.SetText(mmt.FastToString((int)mmt), "招式名称" + movesInfo.ID);
                }
                else
                {
                    movesLanguageData.SetText(mmt.FastToString((int)mmt), string.Empty);
                }
            }

            // Only active moves get a PerformInfo.
            if (type == MartialMovesType.Active)
            {
                movesInfo.PerformInfo = new PerformInfo();
            }

            // The move's texts are stored in the skill's language ChildMap under the move ID
            // string, which is the key DoDamage reads hit text from.
            martialSkillInfo.GetLanguageData().ChildMap[movesInfo.ID.ToString()] = movesLanguageData;

            movesInfo.AnimInfoID = 0;

            // Default timing and placement properties are set on a fresh Properties map. The move
            // goes only into MovesInfoMap and is not added to any normal, active or passive move
            // list here.
            movesInfo.Properties = new Dictionary<string, int>();
            movesInfo.SetProperty(MartialMovesProperty.ForwardDuration, 150);
            movesInfo.SetProperty(MartialMovesProperty.LeaveDuration, 150);
            movesInfo.SetProperty(MartialMovesProperty.KnockbackOffset, 20);
            movesInfo.SetProperty(MartialMovesProperty.TargetOffest, -50);

            martialSkillInfo.MovesInfoMap[movesInfo.ID] = movesInfo;

            return movesInfo;
        }
        return null;
    }

    public MartialMovesInfo CloneMoves(MartialSkillInfo martialSkillInfo, MartialMovesInfo originMoves)
    {
        // The copy gets the next move ID and has its NextMove property set to -1. Its language
        // entry is a clone of the original's, re-keyed to the new ID and stored in ChildMap.
        var cloneMove = originMoves.CloneObject(true);
        cloneMove.ID = martialSkillInfo.NextMovesID++;
        cloneMove.SetProperty(MartialMovesProperty.NextMove, -1);
        var cloneLanguageData = martialSkillInfo.GetLanguageData()[originMoves.ID.ToString()].CloneObject(true);
        cloneLanguageData.ID = cloneMove.ID.ToString();
        martialSkillInfo.GetLanguageData().ChildMap[cloneMove.ID.ToString()] = cloneLanguageData;
        martialSkillInfo.MovesInfoMap[cloneMove.ID] = cloneMove;

        return cloneMove;
    }

    /// <summary>
    /// 克隆武功
    /// </summary>
    public MartialSkillInfo CloneMartial(MartialSkillInfo targetSkillInfo)
    {
        // Naming follows AddMartialSkill: "martial" plus the cache size, and the Add into the
        // cache throws if that key is taken.
        int index = mMartialInfoMap.Count;
        MartialSkillInfo martialSkillInfo = targetSkillInfo.CloneObject(false);
        martialSkillInfo.ID = "martial" + index;

        // The language data is cloned separately, given the new ID and registered. Every attack
        // and defence effect of the copy is then pointed at it, so the copy's texts resolve under
        // its own ID.
        LanguageData martialLanguageData = targetSkillInfo.GetLanguageData().CloneObject(true);
        martialLanguageData.ID = martialSkillInfo.ID;
        martialSkillInfo.SetLanguageData(martialLanguageData);
        Singleton<LocalizationManager>.Instance.mTextMap[(int)LocalizationType.Martial].Add(martialLanguageData.ID, martialLanguageData);

        mMartialInfoMap.Add(martialSkillInfo.ID, martialSkillInfo);

        if (martialSkillInfo.AttackEffectList != null)
        {
            foreach (var effect in martialSkillInfo.AttackEffectList)
            {
                effect.SetLanguageData(martialLanguageData);
            }
        }

        if (martialSkillInfo.DefenceEffectMap != null)
        {
            foreach (var pair in martialSkillInfo.DefenceEffectMap)
            {
                foreach (var effect in pair.Value)
                {
                    effect.SetLanguageData(martialLanguageData);
                }
            }
        }

        return martialSkillInfo;
    }

    /// <summary>
    /// 删除武功招式
    /// </summary>
    /// <param name="martialSkillID">对应武功key</param>
    /// <param name="movesID">招式对应无id</param>
    public void RemoveMoves(string martialSkillID, int movesID)
    {
        var martialSkillInfo = GetSkillInfoByID(martialSkillID);
        if (martialSkillInfo != null)
        {
            // The move info and its ID in the normal-move lists are dropped. Its ID stays in the
            // active and passive lists and its language child entry stays in place.
            martialSkillInfo.MovesInfoMap.Remove(movesID);
            foreach (var movesList in martialSkillInfo.NormalMovesListMap.Values)
            {
                // RemoveAll drops every occurrence in each list, so repeated entries of the ID go
                // as well.
                movesList.RemoveAll(id => id == movesID);
            }
        }
    }

    public MartialMovesInfo GetMoves(string skillID, int movesID)
    {
        var martialSkillInfo = GetSkillInfoByID(skillID);
        if (martialSkillInfo != null)
        {
            // Looks the move up by ID; an unknown skill gives null.
            return martialSkillInfo.GetMovesInfo(movesID);
        }
        return null;
    }

    public MartialMovesInfo GetMoves(string skillID, int skillType, int movesIndex)
    {
        var martialSkillInfo = GetSkillInfoByID(skillID);
        if (martialSkillInfo != null)
        {
            // The index counts positions in the normal-move list for skillType, which
            // SaveMartialInfo orders by level. An index past the end returns null.
            var list = martialSkillInfo.NormalMovesListMap[skillType];
            if (list.Count > movesIndex)
            {
                return martialSkillInfo.GetMovesInfo(list[movesIndex]);
            }
        }
        return null;
    }

    /// <summary>
    /// 设置招式等级
    /// </summary>
    public void SetMovesLevel(string skillID, int movesIndex, int level)
    {
        // movesIndex is passed to the two-argument GetMoves, so it is matched as a move ID in the
        // skill's MovesInfoMap.
        MartialMovesInfo movesInfo = GetMoves(skillID, movesIndex);
        if (movesInfo != null)
        {
            movesInfo.Level = level;
        }
    }

    public void SetMovesProperty(string skillID, int movesID, string key, int value)
    {
        MartialMovesInfo movesInfo = GetMoves(skillID, movesID);
        if (movesInfo != null)
        {
            // The key is written as given, added if absent, and nothing is saved until
            // SaveMartialInfo.
            movesInfo.Properties[key] = value;
        }
    }

    public string GetBasicMartialSkillID(int skillType)
    {
        // This is the same basic skill that LoadUserData marks as collected on a fresh save and
        // that IsBasicSkill compares against.
        return mGameData.SkillTypeInfoMap[skillType].BasicSkill.ID;
    }
}
