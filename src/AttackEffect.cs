using System.Collections.Generic;

/// <summary>
/// A martial skill's (or weapon's) extra effect on a hit. Its texts are the child
/// "AttackEffect{ID}" of the owner's language data: Name, Desc and the numbered battle lines
/// "0", "1" ...
/// </summary>
public class AttackEffect : IFormularIDCheck
{
	public int ID;
	public AttackEffectType EffectType;
	public VariableValue EffectValue;
	public string ModifierID;
	public string ConditionTrigger;
	public List<BattleActionType> RequireAction;
	public List<BattleActionResult> RequireResult;
	public int RequiredLevel;
	public int MPCost;

	private LanguageData mLanguageData;

	public LanguageData GetLanguageData()
	{
		return mLanguageData;
	}

	public void SetLanguageData(LanguageData data)
	{
		mLanguageData = data;
	}

	public string GetName()
	{
		return mLanguageData[$"AttackEffect{ID}"].GetText("Name");
	}

	public string GetDesc()
	{
		return mLanguageData[$"AttackEffect{ID}"].GetText("Desc");
	}

	public bool UpdateFormualrID(string oldID, string newID)
	{
		return EffectValue != null && EffectValue.UpdateFormualrID(oldID, newID);
	}

	/// <summary>
	/// Applies the effect when the attacker meets its requirements (skill level, MP, action, result,
	/// condition). Returns the battle line (empty when nothing happened), extra damage and the MP
	/// taken from the target.
	/// </summary>
	public (string desc, int extraDamage, int extraReturnHP) ApplyAttackEffect(BattleEntity attacker, BattleEntity target, BattleActionResultData resultData, string skillID = null, int movesID = -1)
	{
		var action = attacker.CurrentAction;
		if (RequiredLevel > 0 && (action.AtkMartialData == null || action.AtkMartialData.Level < RequiredLevel))
			return (string.Empty, 0, 0);
		if (RequireAction != null && !RequireAction.Contains(action.ActionType))
			return (string.Empty, 0, 0);
		if (RequireResult != null && !RequireResult.Exists(r => resultData.Result.CheckFlag(r)))
			return (string.Empty, 0, 0);
		int mp = attacker.mChr.GetCurrentValue(CharacterPropertyType.MP);
		if (mp < MPCost)
			return (string.Empty, 0, 0);

		var context = ContextModel.Instance.GetContext();
		context.SetObjectArg(ContextArgType.TriggerBattleEntity, attacker);
		context.SetObjectArg(ContextArgType.CasterBattleEntity, attacker);
		context.SetObjectArg(ContextArgType.TargetBattleEntity, target);
		if (!string.IsNullOrEmpty(ConditionTrigger) && !TriggerModel.Instance.CheckCondition(TriggerModel.Instance.GetTrigger(ConditionTrigger), false, context))
		{
			ContextModel.Instance.Recycle(context);
			return (string.Empty, 0, 0);
		}
		int value = EffectValue != null ? EffectValue.GetValue(context) : 0;
		ContextModel.Instance.Recycle(context);
		if (MPCost > 0)
			attacker.mChr.SetStatRawValue(CharacterPropertyType.MP, mp - MPCost);

		int extraDamage = 0, extraReturnHP = 0;
		switch (EffectType)
		{
			case AttackEffectType.HPDamage:
				extraDamage = value;
				break;
			case AttackEffectType.ReduceMP:
				extraReturnHP = value;
				break;
			case AttackEffectType.AddModifier:
				target.mChr.AddModifier(attacker, skillID, movesID, ModifierID, target.mCurrentTurn, value, 1);
				break;
			case AttackEffectType.AddSelfModifier:
				attacker.mChr.AddModifier(attacker, skillID, movesID, ModifierID, attacker.mCurrentTurn, value, 1);
				break;
			case AttackEffectType.Combo:
				action.InCombo = true;
				action.ComboCount = value;
				break;
			case AttackEffectType.Disarm:
				var weapon = target.mChr.GetWeapon();
				if (weapon == null)
					return (string.Empty, 0, 0);
				target.DroppedWeapon = weapon;
				target.BeDisarm = true;
				break;
		}
		return (GetBattleLine(), extraDamage, extraReturnHP);
	}

	/// <summary>
	/// A random numbered line of the effect's texts, else its name.
	/// </summary>
	private string GetBattleLine()
	{
		var map = mLanguageData[$"AttackEffect{ID}"].Map;
		int count = map.Count - 2;
		return count > 0 ? map[UnityEngine.Random.Range(0, count).ToString()] : GetName();
	}
}
