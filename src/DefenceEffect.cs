/*
 * A defence effect that fires when its owner defends. It checks the attacking move's skill type,
 * the defending skill's level and an optional condition trigger, then works out a value in a
 * pooled Context. Depending on its type it steals MP, sets up a counterattack, or adds a modifier
 * to the attacker or to the owner. SetLanguageData must be called before any text is read. The
 * result is a battle line picked from the effect's language entry.
 */
using System.Collections.Generic;

/// <summary>
/// A martial skill's effect when its owner dodges, parries or resists a move of one of the
/// AffectingTypes. Its texts are the child "{MartialSkillType}DefenceEffect{ID}" of the skill's
/// language data: Name, Desc and the numbered battle lines.
/// </summary>
public class DefenceEffect : IFormularIDCheck
{
	public int ID;
	public DefenceEffectType EffectType;
	public VariableValue EffectValue;
	public List<int> AffectingTypes;
	public string ModifierID;
	public string ConditionTrigger;
	public int RequiredLevel;
	public int MaxCostMP;

	private LanguageData mLanguageData;

	public LanguageData GetLanguageData()
	{
		return mLanguageData;
	}

	public void SetLanguageData(LanguageData data)
	{
		mLanguageData = data;
	}

	public string GetName(string martialSkillType)
	{
		return mLanguageData[martialSkillType + "DefenceEffect" + ID].GetText("Name");
	}

	public string GetDesc(string martialSkillType)
	{
		return mLanguageData[martialSkillType + "DefenceEffect" + ID].GetText("Desc");
	}

	public bool UpdateFormualrID(string oldID, string newID)
	{
		return EffectValue != null && EffectValue.UpdateFormualrID(oldID, newID);
	}

	/// <summary>
	/// self defends against target's current move with the skill skillID. Returns the battle line,
	/// empty when the effect did not trigger.
	/// </summary>
	public string ApplyDefenceEffect(BattleEntity self, BattleEntity target, MartialSkillType defenceSkillType, string skillID)
	{
		var atkMoves = target.CurrentAction.AtkMovesInfo;
		// A null or empty AffectingTypes list lets moves of every skill type trigger the effect.
		if (AffectingTypes != null && AffectingTypes.Count > 0 && !AffectingTypes.Contains(atkMoves.SkillType))
			return string.Empty;
		var skillData = self.mChr.GetEquipedMartialSkillByType((int)defenceSkillType);
		// A RequiredLevel of 0 or less skips the level check entirely.
		if (RequiredLevel > 0 && (skillData == null || skillData.Level < RequiredLevel))
			return string.Empty;

		var context = ContextModel.Instance.GetContext();
		context.SetObjectArg(ContextArgType.TriggerBattleEntity, self);
		context.SetObjectArg(ContextArgType.CasterBattleEntity, self);
		context.SetObjectArg(ContextArgType.TargetBattleEntity, target);
		// The context is recycled on this early return and right after the value is read, so it
		// must not be used after that point.
		if (!string.IsNullOrEmpty(ConditionTrigger) && !TriggerModel.Instance.CheckCondition(TriggerModel.Instance.GetTrigger(ConditionTrigger), false, context))
		{
			ContextModel.Instance.Recycle(context);
			return string.Empty;
		}
		// Without an EffectValue the value is 0, which makes StealMP return empty.
		int value = EffectValue != null ? EffectValue.GetValue(context) : 0;
		ContextModel.Instance.Recycle(context);

		switch (EffectType)
		{
			case DefenceEffectType.StealMP:
				int targetMP = target.mChr.GetCurrentValue(CharacterPropertyType.MP);
				// The steal is bounded by the target's current MP and, when MaxCostMP is positive,
				// by that cap too. For example, value 50, target MP 30 and MaxCostMP 20 move 20 MP
				// from the target to the owner.
				int steal = UnityEngine.Mathf.Min(value, targetMP);
				if (MaxCostMP > 0)
					steal = UnityEngine.Mathf.Min(steal, MaxCostMP);
				if (steal <= 0)
					return string.Empty;
				target.mChr.ChangeStatRawValue(CharacterPropertyType.MP, -steal);
				self.mChr.ChangeStatRawValue(CharacterPropertyType.MP, steal);
				break;
			case DefenceEffectType.CounterAttack:
				// Only one counterattacker is held at a time. The effect claims the slot only
				// while the owner is alive and BattleManager has no counter entity yet, and it
				// marks the attacker as countered.
				if (!self.IsAlive || BattleManager.Instance.CounterEntity != null)
					return string.Empty;
				target.BeCounterAttack = true;
				BattleManager.Instance.CounterEntity = self;
				break;
			case DefenceEffectType.AddModifier:
				target.mChr.AddModifier(self, skillID, -1, ModifierID, target.mCurrentTurn, value, 1);
				break;
			case DefenceEffectType.AddSelfModifier:
				self.mChr.AddModifier(self, skillID, -1, ModifierID, self.mCurrentTurn, value, 1);
				break;
		}

		string key = EnumExtension.FastToString(defenceSkillType, (int)defenceSkillType) + "DefenceEffect" + ID;
		var map = mLanguageData[key].Map;
		// Two entries are taken to be Name and Desc, and the rest to be lines keyed "0" up to
		// count-1. Random.Range with ints excludes its upper bound, so 5 entries pick among "0",
		// "1" and "2". With no numbered lines, the effect's name is returned.
		int count = map.Count - 2;
		return count > 0 ? map[UnityEngine.Random.Range(0, count).ToString()] : mLanguageData[key].GetText("Name");
	}
}
