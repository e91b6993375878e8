using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色: one character (a disciple, the leader or anyone on the map), made from a CharacterInfo or
/// at random: names, gender, age, nature, stats, crafts and equipment. Saved in CharacterModel's
/// user data; Init joins the loaded stats to their property types.
/// </summary>
public class Character
{
	public int ID;
	public string InfoID;
	public string Surname;
	public string Name;
	public int gender;
	public int age;
	public int Nature;
	public int AllianceID;
	/// <summary>
	/// Who this character is, as the map shows it (a bounty target's deeds ...).
	/// </summary>
	public string Desc;

	public Dictionary<CharacterPropertyType, BaseCharacterStat> BaseStats;
	public Dictionary<CharacterPropertyType, ComplexCharacterStat> ComplexStats;
	public PlayerCharacterData playerCharacterData;
	/// <summary>
	/// Equipped item IDs by equipment position.
	/// </summary>
	public Dictionary<int, int> EquipMap;
	public Dictionary<string, InjuryData> InjuryMap;
	/// <summary>
	/// Learned martial skills by ID, and the skill used in each slot (a MartialSkillType).
	/// </summary>
	public Dictionary<string, MartialSkillData> MartialSkillMap;
	public Dictionary<int, string> EquipMartialSkillMap;
	/// <summary>
	/// The modifiers on the character: their IDs by modifier info ID.
	/// </summary>
	public Dictionary<string, List<int>> ModifierIDMap;

	/// <summary>
	/// Makes every stat of the property table (complex ones for ComplexStat properties) at its
	/// start value, and the crafts at level 0.
	/// </summary>
	public void Create()
	{
		BaseStats = new Dictionary<CharacterPropertyType, BaseCharacterStat>();
		ComplexStats = new Dictionary<CharacterPropertyType, ComplexCharacterStat>();
		foreach (var prop in SingletonMonoBehaviour<CharacterModel>.Instance.mGameData.PropertyList)
		{
			if (prop.HasFlag(ChrPropertyFlags.ComplexStat))
			{
				ComplexStats[prop.property] = new ComplexCharacterStat() { statType = StatType.Complex, Base = prop.StartValue, valueRaw = prop.StartValue };
			}
			else
			{
				BaseStats[prop.property] = new BaseCharacterStat() { statType = StatType.Simple, valueRaw = prop.StartValue };
			}
		}
		EquipMap = new Dictionary<int, int>();
		playerCharacterData = new PlayerCharacterData()
		{
			skillDatas = new SkillData[(int)SkillType.Count],
			ItemCooldownMap = new Dictionary<string, int>(),
			characterSettings = new CharacterSettingData[0],
		};
		for (int i = 0; i < (int)SkillType.Count; i++)
		{
			playerCharacterData.skillDatas[i] = new SkillData() { Type = i };
		}
		Init();
	}

	public void Init()
	{
		foreach (var pair in BaseStats)
		{
			pair.Value.SetPropertyType(pair.Key);
		}
		foreach (var pair in ComplexStats)
		{
			pair.Value.SetPropertyType(pair.Key);
		}
	}

	public string GetName()
	{
		return Surname + Name;
	}
	public string GetFullName()
	{
		return Surname + Name;
	}
	public int GetGender()
	{
		return gender;
	}
	public int GetAge()
	{
		return age;
	}
	public int GetNature()
	{
		return Nature;
	}
	public GenderTypeInfo GetGenderInfo()
	{
		return SingletonMonoBehaviour<CharacterModel>.Instance.mGameData.GenderTypeInfos[gender];
	}
	/// <summary>
	/// The text of the first health band (highest first) that the HP share reaches.
	/// </summary>
	public string GetHealthDesc()
	{
		int percent = (int)(GetStat(CharacterPropertyType.HP).CurrentValueNormalized * 100);
		var statusInfos = SingletonMonoBehaviour<CharacterModel>.Instance.mGameData.HPStatusInfos;
		int i = 0;
		while (i < statusInfos.Length - 1 && percent < statusInfos[i].HPPercent)
		{
			i++;
		}
		return Singleton<LocalizationManager>.Instance.GetText(statusInfos[i].DescID);
	}

	#region 属性
	public ICharacterStat GetStat(CharacterPropertyType type)
	{
		if (ComplexStats.TryGetValue(type, out var complexStat))
		{
			return complexStat;
		}
		return BaseStats[type];
	}
	public int GetCurrentValue(CharacterPropertyType type)
	{
		return GetStat(type).CurrentValue;
	}
	public int GetMaxValue(CharacterPropertyType type)
	{
		return GetStat(type).MaxValue;
	}
	public int GetEffectiveMaxValue(CharacterPropertyType type)
	{
		return GetStat(type).EffectiveMaxValue;
	}
	public string GetStatValueZstring(CharacterPropertyType type)
	{
		return GetStat(type).ValueZstring;
	}
	public void ChangeStatRawValue(CharacterPropertyType type, int change)
	{
		GetStat(type).ChangeCurrentRawValue(change);
	}
	public void SetStatRawValue(CharacterPropertyType type, int value)
	{
		GetStat(type).SetCurrentRawValue(value);
	}
	#endregion

	#region 技艺
	public SkillData GetSkillData(int skillType)
	{
		return playerCharacterData.skillDatas[skillType];
	}
	public SkillData GetSkillData(SkillType skillType)
	{
		return GetSkillData((int)skillType);
	}
	/// <summary>
	/// Adds amount * factor experience and the extra, then levels up while the level's need is met.
	/// </summary>
	public void UpdateSkillExp(SkillType skillType, float amount, float factor = 1f, int extra = 0)
	{
		var skillData = GetSkillData(skillType);
		var skillInfo = SingletonMonoBehaviour<SkillModel>.Instance.GetSkillInfoByID((int)skillType);
		skillData.Exp += amount * factor + extra;
		while (skillData.Level < skillInfo.LevelExp.Length && skillData.Exp >= skillInfo.LevelExp[skillData.Level])
		{
			skillData.Exp -= skillInfo.LevelExp[skillData.Level];
			skillData.Level++;
		}
		EventDispatcher.Broadcast("Character.UpdateSkill", ID);
	}
	public void ChangeSkillLevel(int skillType, int value, ValueAlterMode mode)
	{
		var skillData = GetSkillData(skillType);
		int level = mode == ValueAlterMode.Set ? value : skillData.Level + value;
		skillData.Level = Mathf.Clamp(level, 0, SingletonMonoBehaviour<SkillModel>.Instance.mGameData.MaxLevel);
		EventDispatcher.Broadcast("Character.UpdateSkill", ID);
	}
	/// <summary>
	/// 1 when the character likes the craft (its interest stat, if any, is above 0), 2 when one of its
	/// traits hates it, else 0.
	/// </summary>
	public int LikeSkillFlag(SkillType skillType)
	{
		if (playerCharacterData.CharacteristicUnlockMap != null)
		{
			foreach (var pair in playerCharacterData.CharacteristicUnlockMap)
			{
				if (SingletonMonoBehaviour<CharacterModel>.Instance.GetCharacteristic(pair.Key).HateSkill == (int)skillType)
				{
					return 2;
				}
			}
		}
		var interestMap = SingletonMonoBehaviour<CharacterModel>.Instance.mGameData.SkillInterestMap;
		return interestMap.TryGetValue(skillType, out var interest) && GetCurrentValue(interest) > 0 ? 1 : 0;
	}
	/// <summary>
	/// Work done per unit of game time at a job: one plus a tenth per level of its craft, raised
	/// by the work efficiency percent.
	/// </summary>
	public float GetWorkSpeed(DispatchType dispatchType)
	{
		var info = SingletonMonoBehaviour<CharacterModel>.Instance.GetDispatchInfo((int)dispatchType);
		float speed = info.requiredSkill < 0 ? 1f : 1f + GetSkillData(info.requiredSkill).Level * 0.1f;
		return speed * (100 + GetCurrentValue(CharacterPropertyType.WorkEfficiency)) / 100f;
	}
	/// <summary>
	/// A job whose craft the character is forbidden to work is closed to them.
	/// </summary>
	public bool CanWork(int dispatchType)
	{
		var info = SingletonMonoBehaviour<CharacterModel>.Instance.GetDispatchInfo(dispatchType);
		return info == null || info.requiredSkill < 0 || !GetSkillData(info.requiredSkill).Forbidden;
	}
	public bool CanWork(DispatchType dispatchType)
	{
		return CanWork((int)dispatchType);
	}
	#endregion

	#region 伤势
	public void AddInjury(string injuryID, int value)
	{
		if (InjuryMap == null)
		{
			InjuryMap = new Dictionary<string, InjuryData>();
		}
		if (InjuryMap.TryGetValue(injuryID, out var injury))
		{
			injury.Value += value;
			injury.Status = (int)InjuryStatus.Untreated;
			EventDispatcher.Broadcast("Character.UpdateInjury", ID, injuryID);
		}
		else
		{
			InjuryMap[injuryID] = new InjuryData() { ID = injuryID, Value = value };
			EventDispatcher.Broadcast("Character.AddInjury", ID, injuryID);
		}
	}
	/// <summary>
	/// Lowers the injury by a share in thousandths of a percent (25000 = 25%); a healed one is gone.
	/// </summary>
	public void HealInjury(string injuryID, int share)
	{
		if (InjuryMap != null && InjuryMap.TryGetValue(injuryID, out var injury))
		{
			injury.Value -= (int)((long)injury.Value * share / 100000);
			if (injury.Value <= 0)
			{
				InjuryMap.Remove(injuryID);
				EventDispatcher.Broadcast("Character.RemoveInjury", ID, injuryID);
			}
			else
			{
				EventDispatcher.Broadcast("Character.UpdateInjury", ID, injuryID);
			}
		}
	}
	#endregion

	#region 物品
	public ItemData GetWeapon()
	{
		return GetEquip(EquipmentItemType.Fist);
	}
	public ItemData GetCloth()
	{
		return GetEquip(EquipmentItemType.Cloth);
	}
	private ItemData GetEquip(EquipmentItemType position)
	{
		if (EquipMap != null && EquipMap.TryGetValue((int)position, out int itemID))
		{
			return SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(itemID);
		}
		return null;
	}

	/// <summary>
	/// Uses one of a backpack item: its properties and cures take effect unless its success roll
	/// fails; the item is spent either way.
	/// </summary>
	public void UseItem(ItemData itemData)
	{
		var itemModel = SingletonMonoBehaviour<ItemModel>.Instance;
		var info = itemModel.GetItemInfoByID(itemData.InfoID);
		if (!info.CheckAttributes(ItemInfoAttributes.Useable))
		{
			return;
		}
		int successRate = info.GetProperty(ItemProperty.SuccessRate);
		if (successRate < 0 || Random.Range(0, 100) < successRate)
		{
			if (info.AddProperties != null)
			{
				foreach (var addProperty in info.AddProperties)
				{
					CharacterStatUtility.Instance.ApplyProperty(this, addProperty, 1);
				}
			}
			if (info.HealInjuryMap != null)
			{
				foreach (var pair in info.HealInjuryMap)
				{
					HealInjury(pair.Key, pair.Value);
				}
			}
		}
		itemModel.ConsumeBackpackItemByDataID(itemData.ID, 1, true);
	}
	#endregion

	#region 武学
	public ItemData GetArmor()
	{
		return GetCloth();
	}

	/// <summary>
	/// Wears the item in its type's place and returns what was worn there (null if nothing); with
	/// updateStat the stats are rebuilt from what is worn.
	/// </summary>
	public ItemData EquipItem(ItemData itemData, bool updateStat)
	{
		var itemModel = SingletonMonoBehaviour<ItemModel>.Instance;
		int position = itemModel.GetEquipmentTypeInfo(itemData.GetProperty(ItemProperty.EquipType)).Position;
		var origin = GetEquip((EquipmentItemType)position);
		if (origin != null)
		{
			origin.SetProperty(ItemProperty.WearedChrID, -1);
		}
		EquipMap[position] = itemData.ID;
		itemData.SetProperty(ItemProperty.WearedChrID, ID);
		if (updateStat)
		{
			CharacterStatUtility.Instance.UpdateAllStat(this);
		}
		return origin;
	}
	/// <summary>
	/// Takes the item off, if worn, and rebuilds the stats.
	/// </summary>
	public void UnEquipItem(ItemData itemData)
	{
		foreach (var pair in EquipMap)
		{
			if (pair.Value == itemData.ID)
			{
				EquipMap.Remove(pair.Key);
				itemData.SetProperty(ItemProperty.WearedChrID, -1);
				CharacterStatUtility.Instance.UpdateAllStat(this);
				return;
			}
		}
	}

	public MartialSkillData GetMartialSkill(string skillID)
	{
		MartialSkillData data = null;
		MartialSkillMap?.TryGetValue(skillID, out data);
		return data;
	}

	/// <summary>
	/// The skill equipped in the slot of that type, or null.
	/// </summary>
	public MartialSkillData GetEquipedMartialSkillByType(int skillType)
	{
		if (EquipMartialSkillMap != null && EquipMartialSkillMap.TryGetValue(skillType, out var skillID))
		{
			return GetMartialSkill(skillID);
		}
		return null;
	}

	/// <summary>
	/// The equipped skill of that type; else, when useBasic, the type's basic skill at the
	/// character's level in it (level 1 when not learned).
	/// </summary>
	public MartialSkillData GetMartialSkillByType(int skillType, bool useBasic)
	{
		var data = GetEquipedMartialSkillByType(skillType);
		if (data == null && useBasic)
		{
			var basic = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetDefaultBasicMartialSkill(skillType);
			data = GetMartialSkill(basic.ID) ?? basic;
		}
		return data;
	}

	/// <summary>
	/// The type of skill the weapon in hand calls for (fist when unarmed).
	/// </summary>
	public int GetAtkSkillType()
	{
		var weapon = GetWeapon();
		if (weapon == null)
		{
			return (int)MartialSkillType.Fist;
		}
		return SingletonMonoBehaviour<MartialSkillModel>.Instance.GetTypeByWeaponType(weapon.GetProperty(ItemProperty.EquipType));
	}

	public MartialSkillData GetAtkMartialSkill()
	{
		return GetMartialSkillByType(GetAtkSkillType(), true);
	}

	public MartialSkillData GetUsingParrySkill()
	{
		return GetMartialSkillByType((int)MartialSkillType.Parry, true);
	}

	/// <summary>
	/// The level of the skill used for that type; a modifier state of Silenced halves inner force.
	/// </summary>
	public int GetMartialSkillEffectiveLevel(int skillType)
	{
		var data = GetMartialSkillByType(skillType, true);
		int level = data != null ? data.Level : 0;
		if (skillType == (int)MartialSkillType.Force && CheckModifierState(ModifierState.Silenced))
		{
			level /= 2;
		}
		return level;
	}

	/// <summary>
	/// The active moves of the equipped attack skill that its level has reached.
	/// </summary>
	public void GetEquipedActiveMoves(List<KeyValuePair<string, int>> result)
	{
		int skillType = GetAtkSkillType();
		var data = GetEquipedMartialSkillByType(skillType);
		if (data == null)
		{
			return;
		}
		using (ListPool<int>.Block(out var moves))
		{
			data.GetSpecialMoves(skillType, moves);
			foreach (var moveID in moves)
			{
				result.Add(new KeyValuePair<string, int>(data.ID, moveID));
			}
		}
	}

	public void EquipMartialSkill(int martialType, string martialID)
	{
		EquipMartialSkillMap[martialType] = martialID;
		EventDispatcher.Broadcast("Character.OnMartialChanged", ID);
	}
	/// <summary>
	/// Learns the skill at the level if new; sets or raises its level within the highest rank's.
	/// </summary>
	public void ChangeMartialSkillLevel(string martialID, int value, ValueAlterMode mode = ValueAlterMode.Set)
	{
		if (!MartialSkillMap.TryGetValue(martialID, out var skillData))
		{
			skillData = new MartialSkillData() { ID = martialID };
			MartialSkillMap[martialID] = skillData;
		}
		int level = mode == ValueAlterMode.Set ? value : skillData.Level + value;
		skillData.Level = Mathf.Clamp(level, 0, SingletonMonoBehaviour<MartialSkillModel>.Instance.GetMaxSkillLevel());
		skillData.Rank = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillRankByLevel(skillData.Level);
		EventDispatcher.Broadcast("Character.OnMartialChanged", ID);
	}
	public void SetAllMartialSkillLevel(int level)
	{
		foreach (var martialID in new List<string>(MartialSkillMap.Keys))
		{
			ChangeMartialSkillLevel(martialID, level);
		}
	}
	public string GetTrainingMartialID()
	{
		return playerCharacterData.mTrainingMartialID;
	}
	public void SetTrainingMartialID(string martialID)
	{
		playerCharacterData.mTrainingMartialID = martialID;
	}
	/// <summary>
	/// The character's realm: the rank of its best martial skill level.
	/// </summary>
	public int GetRank()
	{
		int level = 0;
		if (MartialSkillMap != null)
		{
			foreach (var data in MartialSkillMap.Values)
			{
				level = Mathf.Max(level, data.Level);
			}
		}
		return SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillRankByLevel(level);
	}
	#endregion

	#region Modifier
	/// <summary>
	/// Puts a modifier of that info on the character; the same info again adds its stacks and
	/// restarts its duration.
	/// </summary>
	public void AddModifier(BattleEntity caster, string martialID, int movesID, string modifierInfoID, int turn, int duration, int stack)
	{
		var modifierModel = SingletonMonoBehaviour<ModifierModel>.Instance;
		ModifierIDMap ??= new Dictionary<string, List<int>>();
		if (!ModifierIDMap.TryGetValue(modifierInfoID, out var idList))
		{
			idList = new List<int>();
			ModifierIDMap[modifierInfoID] = idList;
		}
		Modifier modifier;
		CustomFunctionType eventType;
		var info = modifierModel.GetModifierInfoByID(modifierInfoID);
		// A unique modifier added again is renewed, and only a stackable one grows; one that is not
		// unique stands again beside the others.
		if (idList.Count > 0 && !info.HasFlag(ModifierFlags.NotUnique))
		{
			modifier = modifierModel.GetModifier(idList[0]);
			if (info.HasFlag(ModifierFlags.Stackable))
			{
				modifier.Stack += stack;
			}
			eventType = CustomFunctionType.ModifierStacked;
		}
		else
		{
			modifier = modifierModel.GenerateModifier();
			modifier.InfoID = modifierInfoID;
			modifier.TargetChrID = ID;
			modifier.Stack = stack;
			idList.Add(modifier.ID);
			eventType = CustomFunctionType.ModifierAdded;
		}
		modifier.CasterChrID = caster != null ? caster.ChrID : ID;
		modifier.MartialID = martialID;
		modifier.MovesID = movesID;
		modifier.StartTurn = turn;
		modifier.Duration = duration;

		var context = SingletonMonoBehaviour<ContextModel>.Instance.GetContext();
		context.SetObjectArg(ContextArgType.Modifier, modifier);
		context.SetObjectArg(ContextArgType.CasterBattleEntity, caster);
		SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(eventType, context);
		SingletonMonoBehaviour<ContextModel>.Instance.Recycle(context);
	}

	/// <summary>
	/// True while a modifier on the character gives the state.
	/// </summary>
	public bool CheckModifierState(ModifierState state)
	{
		if (ModifierIDMap != null)
		{
			foreach (var pair in ModifierIDMap)
			{
				if (pair.Value.Count > 0 && (SingletonMonoBehaviour<ModifierModel>.Instance.GetModifierInfoByID(pair.Key).AdditionalState & state) != 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Takes off the modifiers that give the state.
	/// </summary>
	public void RemoveState(ModifierState state)
	{
		if (ModifierIDMap == null)
		{
			return;
		}
		var modifierModel = SingletonMonoBehaviour<ModifierModel>.Instance;
		using (ListPool<string>.Block(out var removeList))
		{
			foreach (var pair in ModifierIDMap)
			{
				if ((modifierModel.GetModifierInfoByID(pair.Key).AdditionalState & state) != 0)
				{
					removeList.Add(pair.Key);
				}
			}
			foreach (var infoID in removeList)
			{
				foreach (var modifierID in ModifierIDMap[infoID])
				{
					modifierModel.RecycleModifier(modifierID);
				}
				ModifierIDMap.Remove(infoID);
			}
		}
	}
	#endregion
}
