/*
 * Holds a martial skill's definition: properties, move tables, attack and defence effects,
 * prerequisites and animation records. The editing methods keep AttackEffectList, DefenceEffectMap
 * and PrerequisiteMap in step with child entries of mLanguageData, so SetLanguageData must come
 * first. Removing the last entry of a collection sets it back to null, and several getters return
 * null or 0 for missing maps and keys. ApplyDefenceEffect is how MartialMovesInfo.Perform lets a
 * defender's skill react.
 */
using System.Collections.Generic;

public class MartialSkillInfo : IFormularIDCheck, IModifierIDCheck {
	public string ID;
	public int Grade;
	public List<int> TypeList;
	public Dictionary<string, MartialPrerequisite> PrerequisiteMap;
	public float ConversionFactor;
	public Dictionary<int, int> CommonAnimIDMap; // NPC专用技能的话，可能会复用其他技能的动作
	public Dictionary<string, int> Properties;
	public Dictionary<int, MartialMovesInfo> MovesInfoMap;
	public Dictionary<int, List<int>> NormalMovesListMap; // Key为流派技能的类型ID(MartialSkillType)，Value为流派技能的动作ID链表。
	public Dictionary<int, List<int>> ActiveMovesListMap; // Key为流派技能的类型ID(MartialSkillType)，Value为流派技能的动作ID链表。
	public Dictionary<int, List<int>> PassiveMovesListMap; // Key为流派技能的类型ID(MartialSkillType)，Value为流派技能的动作ID链表。
	public int NextMovesID;
	public string GenericInjuryID;
	public List<AttackEffect> AttackEffectList;
	public Dictionary<string, List<DefenceEffect>> DefenceEffectMap; // 这里的Key是MartialSkillType
	public Dictionary<int, AvatarAnimInfo> AnimInfoMap;

	private LanguageData mLanguageData;

	public int GetProperty(int propType) {
		return GetProperty((MartialProperty)propType);
	}

	/// <summary>
	/// Unlike MartialMovesInfo.GetProperty, every missing key reads as 0 here.
	/// </summary>
	public int GetProperty(MartialProperty propType) {
		return GetProperty(EnumExtension.FastToString(propType, (int)propType));
	}

	public int GetProperty(string propName) {
		Properties.TryGetValue(propName, out var result);
		return result;
	}

	public Dictionary<int, MartialMovesInfo> GetAllMovesInfoMap() {
		return MovesInfoMap;
	}

	/// <summary>
	/// Only NormalMovesListMap is consulted; a skill type without an entry returns null.
	/// </summary>
	public List<int> GetMovesInfoIDList(int skillType) {
		NormalMovesListMap.TryGetValue(skillType, out var movesInfoIDList);
		return movesInfoIDList;
	}

	public MartialMovesInfo GetMovesInfo(int movesID) {
		MovesInfoMap.TryGetValue(movesID, out var movesInfo);
		return movesInfo;
	}

	public LanguageData GetLanguageData() {
		return mLanguageData;
	}

	public void SetLanguageData(LanguageData data) {
		mLanguageData = data;
	}

	public string GetName() {
		return mLanguageData.GetText("Name");
	}

	public string GetDesc() {
		return mLanguageData.GetText("Desc");
	}

	public string GetMovesText(int movesID, string key) {
		using (Zstring.Block()) {
			return mLanguageData[(Zstring)movesID].GetText(key);
		}
	}

	public string GetGradeName() {
		// Grade indexes SkillGradeTypeNameArray to get the localization key, so it must lie within
		// that array.
		return Singleton<LocalizationManager>.Instance.GetText(SingletonMonoBehaviour<MartialSkillModel>.Instance.mGameData.SkillGradeTypeNameArray[Grade]);
	}

	public int GetAnimID(AvatarAnimType animType) {
		// Both overloads return 0 when the map is null or the animation type has no entry.
		if (CommonAnimIDMap == null) return 0;
		CommonAnimIDMap.TryGetValue((int)animType, out var result);
		return result;
	}

	public int GetAnimID(int animType) {
		if (CommonAnimIDMap == null) return 0;
		CommonAnimIDMap.TryGetValue(animType, out var result);
		return result;
	}

	public List<int> GetSpecialMovesInfo(int skillType) {
		List<int> result = null;
		// The null-conditional call leaves result null when ActiveMovesListMap is absent.
		ActiveMovesListMap?.TryGetValue(skillType, out result);
		return result;
	}

	public bool ValidEnable(MartialSkillInfo skillInfo) {
		var skillModel = SingletonMonoBehaviour<MartialSkillModel>.Instance;
		// True only when the other skill is basic and its first listed type also appears in this
		// skill's TypeList.
		return skillModel.IsBasicSkill(skillInfo.ID) && TypeList.Contains(skillInfo.TypeList[0]);
	}

	public void AddAttackEffect() {
		AttackEffectList ??= new List<AttackEffect>();
		var effect = new AttackEffect {
			EffectType = AttackEffectType.HPDamage, EffectValue = new VariableValue {
				value = string.Empty
			}
		};
		// The new ID is the last entry's ID plus one, not the maximum. For example, IDs [0, 1, 2]
		// with 2 removed give the next effect ID 2 again.
		if (AttackEffectList.Count == 0)
			effect.ID = 0;
		else
			effect.ID = AttackEffectList[AttackEffectList.Count - 1].ID + 1;

		AttackEffectList.Add(effect);

		var childLangData = new LanguageData {
			ID = $"{nameof(AttackEffect)}{effect.ID}",
			Map = new Dictionary<string, string>()
		};
		childLangData.SetText("Name", string.Empty);
		childLangData.SetText("Desc", string.Empty);
		mLanguageData.ChildMap.Add(childLangData.ID, childLangData);
		// The effect receives the skill's whole LanguageData, not the child entry created above.
		effect.SetLanguageData(mLanguageData);
	}

	public void AddDefenceEffect(MartialSkillType martialSkillType) {
		// The map key and the child language ID both use the skill type's FastToString text.
		// Defence effect IDs count separately within each type's list.
		string martialSkillTypeStr = EnumExtension.FastToString(martialSkillType, (int)martialSkillType);
		DefenceEffectMap ??= new Dictionary<string, List<DefenceEffect>>();
		if (!DefenceEffectMap.TryGetValue(martialSkillTypeStr, out var defenceEffectList)) {
			defenceEffectList = new List<DefenceEffect>();
			DefenceEffectMap[martialSkillTypeStr] = defenceEffectList;
		}
		var effect = new DefenceEffect {
			EffectType = DefenceEffectType.StealMP, EffectValue = new VariableValue {
				value = string.Empty
			}, AffectingTypes = new List<int>()
		};
		if (defenceEffectList.Count == 0)
			effect.ID = 0;
		else
			effect.ID = defenceEffectList[defenceEffectList.Count - 1].ID + 1;

		defenceEffectList.Add(effect);

		var childLangData = new LanguageData {
			ID = $"{martialSkillTypeStr}{nameof(DefenceEffect)}{effect.ID}",
			Map = new Dictionary<string, string>()
		};
		childLangData.SetText("Name", string.Empty);
		childLangData.SetText("Desc", string.Empty);
		mLanguageData.ChildMap.Add(childLangData.ID, childLangData);
		effect.SetLanguageData(mLanguageData);
	}

	/// <summary>
	/// Reverses AddAttackEffect by dropping the matching child language entry. The list becomes
	/// null when emptied, so callers must expect null.
	/// </summary>
	public void RemoveAttackEffect(int idx) {
		var effect = AttackEffectList[idx];
		AttackEffectList.RemoveAt(idx);
		mLanguageData.ChildMap.Remove($"{nameof(AttackEffect)}{effect.ID}");
		if (AttackEffectList.Count == 0)
			AttackEffectList = null;
	}

	public void RemoveDefenceEffect(MartialSkillType martialSkillType, int idx) {
		string martialSkillTypeStr = EnumExtension.FastToString(martialSkillType, (int)martialSkillType);
		var effect = DefenceEffectMap[martialSkillTypeStr][idx];
		DefenceEffectMap[EnumExtension.FastToString(martialSkillType, (int)martialSkillType)].RemoveAt(idx);
		mLanguageData.ChildMap.Remove($"{martialSkillTypeStr}{nameof(DefenceEffect)}{effect.ID}");
		// Emptying a type's list removes its key, and removing the last key nulls the whole map.
		if (DefenceEffectMap[martialSkillTypeStr].Count == 0) {
			DefenceEffectMap.Remove(martialSkillTypeStr);
			if (DefenceEffectMap.Count == 0) {
				DefenceEffectMap = null;
			}
		}
	}

	public MartialPrerequisite AddPrerequisite(string key) {
		if (PrerequisiteMap == null)
			PrerequisiteMap = new Dictionary<string, MartialPrerequisite>();

		var prerequisite = new MartialPrerequisite {
			DataMap = new Dictionary<string, int>()
		};
		// 需要前置条件类型和ID同名
		System.Enum.TryParse(key, out prerequisite.Type);
		// An existing prerequisite with the same key is replaced. If the key does not parse as the
		// enum, Type keeps its default value.
		PrerequisiteMap[key] = prerequisite;
		var childLangData = new LanguageData {
			ID = key, Map = new Dictionary<string, string>()
		};
		mLanguageData.ChildMap.Add(childLangData.ID, childLangData);
		return prerequisite;
	}

	public void RemovePrerequisite(string key) {
		PrerequisiteMap.Remove(key);
		mLanguageData.ChildMap.Remove(key);
		if (PrerequisiteMap.Count == 0)
			PrerequisiteMap = null;
	}

	/// <summary>
	/// Picks one random defence effect configured for that skill type. An empty string means none
	/// was configured, and Perform then counts no trigger.
	/// </summary>
	public string ApplyDefenceEffect(BattleEntity self, BattleEntity target, MartialSkillType defenceSkillType) {
		string updateInfo = string.Empty;
		var martialSkliiTypeStr = EnumExtension.FastToString(defenceSkillType, (int)defenceSkillType);
		if (DefenceEffectMap != null && DefenceEffectMap.TryGetValue(martialSkliiTypeStr, out var defenceEffectList))
			return defenceEffectList.GetRandomValue().ApplyDefenceEffect(self, target, defenceSkillType, ID);

		return updateInfo;
	}

	/// <summary>
	/// Checks attack and defence effects only; move formula IDs are renamed through
	/// MartialMovesInfo.
	/// </summary>
	public bool UpdateFormualrID(string oldID, string newID) {
		var updated = false;
		if (AttackEffectList != null) {
			foreach (var effect in AttackEffectList) {
				if (effect.UpdateFormualrID(oldID, newID)) {
					updated = true;
				}
			}
		}

		if (DefenceEffectMap != null) {
			foreach (var effectList in DefenceEffectMap.Values) {
				for (int i = 0; i < effectList.Count; i++) {
					if (effectList[i].UpdateFormualrID(oldID, newID)) {
						updated = true;
					}
				}
			}
		}
		return updated;
	}
	
	/// <summary>
	/// Renames across every move and effect and returns true if any reference changed; MovesInfoMap
	/// must be non-null.
	/// </summary>
	public bool UpdateModifierID(string oldID, string newID) {
		var updated = false;
		foreach (var movesInfo in MovesInfoMap.Values) {
			if (movesInfo.UpdateModifierID(oldID, newID)) {
				updated = true;
			}
		}

		if (AttackEffectList != null) {
			foreach (var effect in AttackEffectList) {
				if (effect.ModifierID != null && effect.ModifierID.Equals(oldID)) {
					effect.ModifierID = newID;
					updated = true;
				}
			}
		}

		if (DefenceEffectMap != null) {
			foreach (var effectList in DefenceEffectMap.Values) {
				for (int i = 0; i < effectList.Count; i++) {
					var effect = effectList[i];
					if (effect.ModifierID != null && effect.ModifierID.Equals(oldID)) {
						effect.ModifierID = newID;
						updated = true;
					}
				}
			}
		}

		return updated;
	}

	public AvatarAnimInfo GetAnimInfo(int animID) {
		if (AnimInfoMap != null) {
			AnimInfoMap.TryGetValue(animID, out var animInfo);
			return animInfo;
		}
		return null;
	}

	public List<AvatarAnimInfo> GetAnimInfoList() {
		// Returns a new list each call, empty when AnimInfoMap is null.
		var animInfoList = new List<AvatarAnimInfo>();
		if (AnimInfoMap != null) {
			foreach (var animInfo in AnimInfoMap.Values) {
				animInfoList.Add(animInfo);
			}
		}
		return animInfoList;
	}

	public AvatarAnimInfo AddAnim() {
		var newAnim = new AvatarAnimInfo {
			Name = "", Properties = new Dictionary<string, int>()
		};
		AnimInfoMap ??= new Dictionary<int, AvatarAnimInfo>();
		// AddAnim starts from 0 and CopyAnim from -1. In an empty map the first added animation
		// gets ID 1 while the first copy gets 0; with keys {1, 5} both give 6.
		int maxID = 0;
		foreach (var kv in AnimInfoMap) {
			int thisID = kv.Key;
			if (thisID > maxID)
				maxID = thisID;
		}

		newAnim.ID = maxID + 1;
		AnimInfoMap.Add(newAnim.ID, newAnim);
		return newAnim;
	}

	public AvatarAnimInfo CopyAnim(AvatarAnimInfo targetAnimInfo) {
		var newAnim = targetAnimInfo.CloneObject(true);
		AnimInfoMap ??= new Dictionary<int, AvatarAnimInfo>();
		int maxID = -1;
		foreach (var kv in AnimInfoMap) {
			int thisID = kv.Key;
			if (thisID > maxID)
				maxID = thisID;
		}

		newAnim.ID = maxID + 1;
		AnimInfoMap.Add(newAnim.ID, newAnim);
		return newAnim;
	}
}
