/*
 * Defines the data for one martial-arts move and resolves a single attack made with it.
 * MartialMovesInfo reads its numbers from the string-keyed Properties dictionary. Perform takes
 * the attacker's shared ResultData through a fixed sequence: hit, PoZhao and force-penetration
 * checks, then the defender's skill reactions, buffs, disarm and combo, trigger events, and a
 * critical roll. With no PerformInfo the checks use built-in constants; otherwise the HitCheckType
 * flags and formula IDs choose them. Every Context is taken from ContextModel and recycled once
 * used. The two Update methods rename referenced formula and modifier IDs in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 招式修正數值資訊。
/// </summary>
public class PerformModifierInfo
{
	/// <summary>
	/// 效果對象為目標。
	/// </summary>
	public bool TargetFlag;
	/// <summary>
	/// 套用修正數值Buff ID。
	/// </summary>
	public string ModifierID;
	/// <summary>
	/// 附帶條件ID。
	/// </summary>
	public string TriggerID;
	/// <summary>
	/// 持續回合數。
	/// </summary>
	public VariableValue Duration;
	/// <summary>
	/// 疊加層數。
	/// </summary>
	public VariableValue Stack;
	/// <summary>
	/// 需求戰鬥結果。
	/// </summary>
	public BattleActionResult RequireResult;
}

/// <summary>
/// 招式知覺資訊。
/// </summary>
public class PerformInfo
{
	/// <summary>
	/// 命中判定公式ID。
	/// </summary>
	public string HitFormularID;
	/// <summary>
	/// 破招判定公式ID。
	/// </summary>
	public string PoZhaoFormularID;
	/// <summary>
	/// 破氣判定公式ID。
	/// </summary>
	public string ForcePenetrationFormularID;
	/// <summary>
	/// 拳腳傷害公式ID。
	/// </summary>
	public string PhysicalDamageFormularID;
	/// <summary>
	/// 內力傷害公式ID。
	/// </summary>
	public string ForceDamageFormularID;
	/// <summary>
	/// 傷勢ID。
	/// </summary>
	public string InjuryID;
	/// <summary>
	/// 命中判定類型。
	/// </summary>
	public HitCheckType HitCheckType;
	/// <summary>
	/// 連擊次數公式。
	/// </summary>
	public VariableValue ComboCount;
	/// <summary>
	/// 附帶Buff。
	/// </summary>
	public List<PerformModifierInfo> PerformModifiers;
	/// <summary>
	/// 招式效果類型。
	/// </summary>
	public PerformEffect PerformEffect;
	/// <summary>
	/// 命中判定類型。
	/// </summary>
	/// <param name="hitCheckType"></param>
	/// <returns></returns>
	public bool HitCheck(HitCheckType hitCheckType)
	{
		// True only when every bit of the argument is also set in HitCheckType. For example, with
		// Dodge|Parry configured, asking for Dodge is true but asking for Dodge|ForceResist is
		// false. An argument of 0 is always true.
		return (HitCheckType & hitCheckType) == hitCheckType;
	}
}

/// <summary>
/// 武功招式資訊。
/// </summary>
public class MartialMovesInfo : IFormularIDCheck, IModifierIDCheck
{
	/// <summary>
	/// 招式編號。
	/// </summary>
	public int ID;
	/// <summary>
	/// 武功類型。
	/// </summary>
	public int SkillType;
	/// <summary>
	/// 招式類型。
	/// </summary>
	public MartialMovesType MovesType;
	/// <summary>
	/// 招式攻擊類型。
	/// </summary>
	public MartialMovesAttackType AttackType;
	/// <summary>
	/// 招式等級。
	/// </summary>
	public int Level;
	/// <summary>
	/// 傷害類型。
	/// </summary>
	public int DamageType;
	/// <summary>
	/// 動畫資訊ID。
	/// </summary>
	public int AnimInfoID;

	/// <summary>
	/// 招式數值。
	/// </summary>
	public Dictionary<string, int> Properties;

	/// <summary>
	/// 招式知覺資訊。
	/// </summary>
	public PerformInfo PerformInfo;

	/// <summary>
	/// 拖尾預設。
	/// </summary>
	public string TrailPreset;
	/// <summary>
	/// 攻擊部位列表。
	/// </summary>
	public List<int> BodyParts;
	/// <summary>
	/// 是否震動畫面。
	/// </summary>
	public bool ShakeScene;

	/// <summary>
	/// 取得招式數值。
	/// </summary>
	/// <param name="propType"></param>
	/// <returns></returns>
	public int GetProperty(MartialMovesProperty propType)
	{
		// Properties is keyed by strings built from the enum here with FastToString. SetProperty
		// writes keys with ToString, so both must give the same text for a stored value to be read
		// back.
		var key = EnumExtension.FastToString(propType, (int)propType);

		int value;
		// On a missing key TryGetValue leaves value at 0, so absent properties read as 0. NextMove
		// is the exception and reads as -1, which Perform treats as having no follow-up move.
		if (!this.Properties.TryGetValue(key, out value))
		{
			if (propType == MartialMovesProperty.NextMove)
			{
				value = -1;
			}
		}
		return value;
	}

	/// <summary>
	/// Any int is cast to the enum without a check; a number with no stored key simply reads as 0,
	/// or -1 for NextMove.
	/// </summary>
	public int GetProperty(int propType)
	{
		return this.GetProperty((MartialMovesProperty)propType);
	}

	/// <summary>
	/// Adds the key or overwrites it; Properties must already exist.
	/// </summary>
	public void SetProperty(MartialMovesProperty propType, int value)
	{
		var key = propType.ToString();
		this.Properties[key] = value;
	}
	public void SetProperty(int propType, int value)
	{
		this.SetProperty((MartialMovesProperty)propType, value);
	}

	public int GetAnimInfoID()
	{
		return this.AnimInfoID;
	}

	/// <summary>
	/// 檢查招式攻擊類型。
	/// </summary>
	/// <param name="martialMovesAttackType"></param>
	/// <returns></returns>
	public bool CheckAttackType(MartialMovesAttackType martialMovesAttackType)
	{
		// Uses the same subset test as PerformInfo.HitCheck: every requested attack-type bit must
		// be set on this move.
		return (AttackType & martialMovesAttackType) == martialMovesAttackType;
	}

	/// <summary>
	/// 施放攻擊。
	/// </summary>
	/// <param name="self"></param>
	/// <param name="target"></param>
	/// <returns></returns>
	public BattleActionResultData Perform(BattleEntity self, BattleEntity target)
	{
		// resultData is the attacker's own ResultData object, mutated throughout and returned. The
		// injury starts as the skill's generic one; a move-specific InjuryID can replace it near
		// the end.
		var resultData = self.ResultData;
		resultData.InjuryID = self.CurrentAction.AtkMartialInfo.GenericInjuryID;
		// If the move lists body parts, one random entry is used as an index into the game data
		// BodyPartList; otherwise CharacterModel picks any part.
		if (this.BodyParts.Count > 0)
		{
			var bodyPartList = CharacterModel.Instance.mGameData.BodyPartList;
			self.CurrentAction.AttackBodyPart = bodyPartList[BodyParts.GetRandomValue()];
		}
		else
		{
			self.CurrentAction.AttackBodyPart = CharacterModel.Instance.GetRandomBodyPart();
		}

		//判定是否為破招；預設普遍都是破招。
		bool performSuccess = true;

		//無特別的知覺設定。
		if (this.PerformInfo == null)
		{
			// In the built-in path the target counts as affected before any roll is made.
			resultData.EffectTarget = true;

			//命中判定
			int hitValue = self.mChr.GetCurrentValue(CharacterPropertyType.HitChance);
			// Hitting a danger part scales the attacker's value by 0.9 and truncates it, e.g. 55
			// becomes (int)49.5 = 49. The PoZhao and penetration checks below apply the same
			// scaling.
			if (self.CurrentAction.AttackBodyPart.DangerPart)
			{
				hitValue = (int)(hitValue * 0.9f);
			}
			int dodgeValue = target.mChr.GetCurrentValue(CharacterPropertyType.DodgeChance);
			// A CalcMoveHit result of 0 or less is a dodge. Parry, damage and force checks are all
			// nested in the else, so a dodge skips them. This path leaves performSuccess true on
			// every outcome.
			if (MartialSkillModel.Instance.CalcMoveHit(hitValue, dodgeValue, 80f, 0.1f, 1f) <= 0)
			{
				resultData.Result = BattleActionResult.Dodge;
			}
			else
			{
				// Result is assigned rather than combined here, which discards earlier flags;
				// later outcomes are OR'd on top.
				resultData.Result = BattleActionResult.Hit;

				//破招判定
				int poZhaoValue = self.mChr.GetCurrentValue(CharacterPropertyType.PoZhao);
				if (self.CurrentAction.AttackBodyPart.DangerPart)
				{
					poZhaoValue = (int)(poZhaoValue * 0.9f);
				}
				int parryValue = target.mChr.GetCurrentValue(CharacterPropertyType.ParryChance);
				// Uses the same roll as the hit check but with 65 instead of 80 as the third
				// argument.
				if (MartialSkillModel.Instance.CalcMoveHit(poZhaoValue, parryValue, 65f, 0.1f, 1f) <= 0)
				{
					resultData.Result |= BattleActionResult.Parry;
				}
				else
				{
					// The damage factor index is 4 minus the skill Grade, so Grade 4 uses entry 0
					// and Grade 0 uses entry 4. Grade must keep this within the table.
					int damageFactor = MartialSkillModel.Instance.mGameData.DamageFactorTable[4 - self.CurrentAction.AtkMartialInfo.Grade];
					resultData.Result |= BattleActionResult.PoZhao;
					int atk = self.mChr.GetCurrentValue(CharacterPropertyType.Atk);
					resultData.PhysicalDamage = MartialSkillModel.Instance.CalcMoveDamage(atk, 80, damageFactor);
				}

				//內力足夠時才進行破氣判定
				int currentMp = self.mChr.GetCurrentValue(CharacterPropertyType.MP);
				// Integer division: an effective Force level of 25 gives an MP cost of 12. If
				// current MP is below the cost, neither ForceResist nor ForceEffect is set.
				int mpCost = self.mChr.GetMartialSkillEffectiveLevel((int)MartialSkillType.Force) / 2;
				if (currentMp >= mpCost)
				{
					int penetrationValue = self.mChr.GetCurrentValue(CharacterPropertyType.ForcePenetration);
					if (self.CurrentAction.AttackBodyPart.DangerPart)
					{
						penetrationValue = (int)(penetrationValue * 0.9f);
					}
					int resistValue = target.mChr.GetCurrentValue(CharacterPropertyType.ForceResistance);
					if (MartialSkillModel.Instance.CalcMoveHit(penetrationValue, resistValue, 65f, 0.1f, 1f) <= 0)
					{
						resultData.Result |= BattleActionResult.ForceResist;
					}
					else
					{
						int damageFactor = MartialSkillModel.Instance.mGameData.DamageFactorTable[4 - self.CurrentAction.AtkMartialInfo.Grade];
						int forceAtk = self.mChr.GetCurrentValue(CharacterPropertyType.ForceAtk);
						resultData.ForceDamage = MartialSkillModel.Instance.CalcMoveDamage(forceAtk, 80, damageFactor);
						resultData.Result |= BattleActionResult.ForceEffect;
					}
					// Runs whenever the MP check passed, whatever the penetration outcome, and
					// passes the cost plus whether PoZhao succeeded.
					MartialSkillModel.Instance.ApplyEnforceEffect(self, target, mpCost, resultData, resultData.Result.CheckFlag(BattleActionResult.PoZhao));
				}
			}
		}
		//根據武功招式的知覺設定進行判定。
		else
		{
			// Formulas evaluate against this context, with the attacker as trigger and caster and
			// the defender as target. It is recycled after the checks.
			Context context = ContextModel.Instance.GetContext();
			context.SetObjectArg(ContextArgType.TriggerBattleEntity, self);
			context.SetObjectArg(ContextArgType.CasterBattleEntity, self);
			context.SetObjectArg(ContextArgType.TargetBattleEntity, target);
			// Result is cleared because the ResultData object is reused. If HitCheckType lacks
			// Dodge, no Hit flag is ever set, so the parry and force checks still run but the Hit
			// triggers below do not fire.
			resultData.Result = 0;

			//命中判定
			if (PerformInfo.HitCheck(HitCheckType.Dodge))
			{
				// A hit formula, when present, replaces the built-in roll. Otherwise the move's
				// Hit property becomes CalcMoveHit's third argument (0 if unset).
				if (PerformInfo.HitFormularID != null)
				{
					var formularInfo = FormularModel.Instance.GetFormular(PerformInfo.HitFormularID);
					if (formularInfo.Calculate(context) <= 0)
					{
						resultData.Result = BattleActionResult.Dodge;
						performSuccess = false;
					}
					else
					{
						resultData.Result = BattleActionResult.Hit;
					}
				}
				else
				{
					int ct = this.GetProperty(MartialMovesProperty.Hit);
					int attackerValue = self.mChr.GetCurrentValue(CharacterPropertyType.HitChance);
					int defenserValue = target.mChr.GetCurrentValue(CharacterPropertyType.DodgeChance);
					if (MartialSkillModel.Instance.CalcMoveHit(attackerValue, defenserValue, ct, 0.1f, 1f) <= 0)
					{
						resultData.Result = BattleActionResult.Dodge;
						performSuccess = false;					
					}
					else
					{
						resultData.Result = BattleActionResult.Hit;
					}
				}
			}

			// Everything that follows, including both damage calculations, is skipped once Dodge
			// is set.
			if (!resultData.Result.CheckFlag(BattleActionResult.Dodge))
			{
				//是否格檔
				if (PerformInfo.HitCheck(HitCheckType.Parry))
				{
					// Follows the same pattern as the hit check, using the PoZhao formula or the
					// PoZhao property against the defender's ParryChance.
					if (PerformInfo.PoZhaoFormularID != null)
					{
						var formularInfo = FormularModel.Instance.GetFormular(PerformInfo.PoZhaoFormularID);
						if (formularInfo.Calculate(context) <= 0)
						{
							resultData.Result |= BattleActionResult.Parry;
							performSuccess = false;
						}
						else
						{
							resultData.Result |= BattleActionResult.PoZhao;
						}
					}
					else
					{
						int ct = this.GetProperty(MartialMovesProperty.PoZhao);
						int attackerValue = self.mChr.GetCurrentValue(CharacterPropertyType.PoZhao);
						int defenserValue = target.mChr.GetCurrentValue(CharacterPropertyType.ParryChance);
						
						if (MartialSkillModel.Instance.CalcMoveHit(attackerValue, defenserValue, ct, 0.1f, 1f) <= 0)
						{
							resultData.Result |= BattleActionResult.Parry;
							performSuccess = false;
						}
						else
						{
							resultData.Result |= BattleActionResult.PoZhao;
						}
					}
				}

				//破招成功時才計算傷害；如果後面有暗器判定時要進行疊加。
				if (!resultData.Result.CheckFlag(BattleActionResult.Parry))
				{
					// Runs whenever Parry is absent, including when no parry check is configured.
					// Without a formula, PhysicalDamage is not assigned here.
					if (PerformInfo.PhysicalDamageFormularID != null)
					{
						resultData.PhysicalDamage = (int)FormularModel.Instance.GetFormular(PerformInfo.PhysicalDamageFormularID).Calculate(context);
					}
				}

				//是否破氣
				if (PerformInfo.HitCheck(HitCheckType.ForceResist))
				{
					// Unlike the built-in path, this force check does not depend on MP and runs
					// whatever the parry outcome.
					if (PerformInfo.ForcePenetrationFormularID != null)
					{
						var formularInfo = FormularModel.Instance.GetFormular(PerformInfo.ForcePenetrationFormularID);
						if (formularInfo.Calculate(context) <= 0)
						{
							resultData.Result |= BattleActionResult.ForceResist;
							performSuccess = false;
						}
						else
						{
							resultData.Result |= BattleActionResult.ForceEffect;
						}
					}
					else
					{
						int ct = this.GetProperty(MartialMovesProperty.ForcePenetration);
						int attackerValue = self.mChr.GetCurrentValue(CharacterPropertyType.ForcePenetration);
						int defenserValue = target.mChr.GetCurrentValue(CharacterPropertyType.ForceResistance);

						if (MartialSkillModel.Instance.CalcMoveHit(attackerValue, defenserValue, ct, 0.1f, 1f) <= 0)
						{
							resultData.Result |= BattleActionResult.ForceResist;
							performSuccess = false;
						}
						else
						{
							resultData.Result |= BattleActionResult.ForceEffect;
						}
					}
				}

				//破氣成功時才計算傷害。
				if (!resultData.Result.CheckFlag(BattleActionResult.ForceResist))
				{
					// ForceDamage is computed only when ForceResist is absent and a formula is
					// set.
					if (PerformInfo.ForceDamageFormularID != null)
					{
						resultData.ForceDamage = (int)FormularModel.Instance.GetFormular(PerformInfo.ForceDamageFormularID).Calculate(context);
					}
				}
			}

			ContextModel.Instance.Recycle(context);

			// Only damaging actions whose current move is not a SpecialAttack get the extra
			// enforce effect, called with zero MP and no PoZhao flag. The check reads
			// CurrentAction.AtkMovesInfo rather than this move.
			if (resultData.TotalDamage > 0)
			{
				//如果使用了基本的武功
				if (!self.CurrentAction.AtkMovesInfo.CheckAttackType(MartialMovesAttackType.SpecialAttack))
				{
					//不是特殊攻擊，使用額外破招效果。
					MartialSkillModel.Instance.ApplyEnforceEffect(self, target, 0, resultData, false);
				}
				resultData.EffectTarget = true;
			}
		}

		// Defender reactions run only while the attacker is alive. A dodge excludes the parry and
		// force reactions, but parry and force resistance can both react to one attack.
		if (self.IsAlive)
		{
			//判斷是否觸發目標的武學技能效果 - 閃避
			if (resultData.Result.CheckFlag(BattleActionResult.Dodge))
			{
				// A null result means the defender has no dodge skill equipped. A non-empty
				// description from ApplyDefenceEffect counts as triggered.
				var data = target.mChr.GetEquipedMartialSkillByType((int)MartialSkillType.Dodge);
				if (data != null)
				{
					var dodgeSkill = MartialSkillModel.Instance.GetSkillInfoByID(data.ID);
					var desc = dodgeSkill.ApplyDefenceEffect(target, self, MartialSkillType.Dodge);
					if (desc.Length > 0)
					{
						BattleManager.Instance.AppendBattleDesc(desc);
						resultData.SpecialDodgeTriggered = true;
					}
				}
			}
			else
			{
				if (resultData.Result.CheckFlag(BattleActionResult.Parry))
				{
					var parrySkill = target.mChr.GetUsingParrySkill();
					// Basic parry skills are skipped, so only non-basic ones can add a defence
					// effect.
					if (!MartialSkillModel.Instance.IsBasicSkill(parrySkill.ID))
					{
						var skill = MartialSkillModel.Instance.GetSkillInfoByID(parrySkill.ID);
						var desc = skill.ApplyDefenceEffect(target, self, MartialSkillType.Parry);
						if (desc.Length > 0)
						{
							BattleManager.Instance.AppendBattleDesc(desc);
							resultData.SpecialParryTriggered = true;
						}
					}
				}

				if (resultData.Result.CheckFlag(BattleActionResult.ForceResist))
				{
					//如果抵擋內力
					var data = target.mChr.GetEquipedMartialSkillByType((int)MartialSkillType.Force);
					if (data != null)
					{
						var specialForceSkill = MartialSkillModel.Instance.GetSkillInfoByID(data.ID);
						var desc = specialForceSkill.ApplyDefenceEffect(target, self, MartialSkillType.Force);
						if (desc.Length > 0)
						{
							BattleManager.Instance.AppendBattleDesc(desc);
							resultData.SpecialForceTriggered = true;
						}
					}
				}
			}
		}

		//套用知覺設定
		{
			if (this.PerformInfo != null)
			{
				//是否獨有的迅捷值
				int moveSlow = GetProperty(MartialMovesProperty.MoveSlow);
				// MoveSlow is overwritten only by a positive value; 0 or an unset property leaves
				// the entity's current value.
				if (moveSlow > 0)
				{
					self.MoveSlow = moveSlow;
				}

				//處理附加的buff
				if (this.PerformInfo.PerformModifiers != null)
				{
					// One context serves every modifier and is recycled after the loop.
					Context context = ContextModel.Instance.GetContext();
					context.SetObjectArg(ContextArgType.TriggerBattleEntity, self);
					context.SetObjectArg(ContextArgType.CasterBattleEntity, self);
					context.SetObjectArg(ContextArgType.TargetBattleEntity, target);
					foreach (var modifier in this.PerformInfo.PerformModifiers)
					{
						// Each modifier is considered only if Result passes CheckFlag for its
						// RequireResult. A set TriggerID adds a condition check on top.
						if (resultData.Result.CheckFlag(modifier.RequireResult))
						{
							//去判斷條件是否達成，如果沒有條件，直接觸發buff。
							bool ct = true;
							if (modifier.TriggerID != null)
							{
								var trigger = TriggerModel.Instance.GetTrigger(modifier.TriggerID);
								ct = TriggerModel.Instance.CheckCondition(trigger, false, context);
							}

							if (ct)
							{
								// Duration and Stack are evaluated per modifier from the context;
								// a stack below 1 skips it.
								var duration = modifier.Duration.GetValue(context);
								var stack = modifier.Stack.GetValue(context);
								if (stack >= 1)
								{

									// In both branches the attacker is passed as the source. The
									// self branch uses the attacker's turn; the target branch uses
									// the target's turn and marks the target as affected.
									if (!modifier.TargetFlag)
									{
										self.mChr.AddModifier(
											self,
											self.CurrentAction.AtkMartialInfo.ID, this.ID, modifier.ModifierID,
											self.mCurrentTurn, duration, stack
										);
									}
									else
									{
										resultData.EffectTarget = true;
										target.mChr.AddModifier(
											self,
											self.CurrentAction.AtkMartialInfo.ID, this.ID, modifier.ModifierID,
											target.mCurrentTurn, duration, stack
										);
									}
								}
							}
						}
					}
					ContextModel.Instance.Recycle(context);
				}

				//判斷繳械效果
				if (performSuccess)
				{
					if ((this.PerformInfo.PerformEffect & PerformEffect.Disarm) == PerformEffect.Disarm)
					{
						resultData.EffectTarget = true;

						ItemData weapon = target.mChr.GetWeapon();
						if (weapon != null)
						{
							var equipmentType = ItemModel.Instance.GetItemInfoByID(weapon.InfoID).GetProperty(ItemProperty.EquipType);
							if (equipmentType != (int)EquipProperty.EquipmentType.Sword
								&& equipmentType != (int)EquipProperty.EquipmentType.Staff)
							{
								target.DroppedWeapon = weapon;
								target.BeDisarm = true;
								var floatingMsg = Singleton<LocalizationManager>.Instance.GetText(ConstText.WeaponDroppedFloatingMsg);
								EventDispatcher.Broadcast<int, string>("Battle.AddHurt0", target.ID, floatingMsg);
							}
						}
					}
				}

				//判斷招式效果


				if ((this.PerformInfo.PerformEffect & PerformEffect.Combo) == PerformEffect.Combo)
				{
					//進入連擊模式
					self.CurrentAction.InCombo = true;
					// The combo count is evaluated once here from a fresh context and stored on
					// the action.
					Context context = ContextModel.Instance.GetContext();
					context.SetObjectArg(ContextArgType.TriggerBattleEntity, self);
					context.SetObjectArg(ContextArgType.CasterBattleEntity, self);
					context.SetObjectArg(ContextArgType.TargetBattleEntity, target);
					self.CurrentAction.ComboCount = this.PerformInfo.ComboCount.GetValue(context);
					ContextModel.Instance.Recycle(context);
				}
				else if (self.CurrentAction.TargetType == BattleActionTargetType.AllEnemy || self.CurrentAction.TargetType == BattleActionTargetType.All)
				{
					//群體攻擊後不會有散手，並且直接打完。
					if (!resultData.EffectTarget)
					{
						// Reached only by non-combo group attacks that left the target unaffected.
						// With no follow-up move (NextMove -1), BurstSeam is set to 1 on the
						// attacker.
						int nextMove = this.GetProperty(MartialMovesProperty.NextMove);
						//沒辦法繼續散手打爆
						if (nextMove == -1)
						{
							self.BurstSeam = 1;
						}
					}
				}

				// A move-specific injury replaces the generic skill injury set at the start.
				if (this.PerformInfo.InjuryID != null)
				{
					resultData.InjuryID = this.PerformInfo.InjuryID;
				}
			}
			//沒有特別知覺設定的武功。
			else
			{
				//如果有交手成功沒有格檔沒有閃避才算氣值
				if (resultData.Result.CheckFlag(BattleActionResult.PoZhao) || resultData.Result.CheckFlag(BattleActionResult.ForceEffect))
				{
					if (!self.CurrentAction.InCombo)
					{
						// SP reward for built-in moves that PoZhao or penetrate outside a combo:
						// 6, or 3 (6/2) on a chase attack, with the total capped at SPMax.
						int reward = 6;
						if (self.CurrentAction.ChaseAttack > 0)
							reward /= 2;

						self.SP += reward;
						if (self.SP >= BattleModel.Instance.mGameData.SPMax)
							self.SP = BattleModel.Instance.mGameData.SPMax;
					}
				}
			}
		}

		//套用特性。hit
		if (resultData.Result.CheckFlag(BattleActionResult.Hit))
		{
			// Attacker-side hit events fire with the attacker as trigger. A second context then
			// makes the defender the trigger for the BeHit event.
			Context context = ContextModel.Instance.GetContext();
			context.SetObjectArg(ContextArgType.TriggerBattleEntity, self);
			context.SetObjectArg(ContextArgType.CasterBattleEntity, self);
			context.SetObjectArg(ContextArgType.TargetBattleEntity, target);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntityHit, context);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesHit, context);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesHit, context);
			ContextModel.Instance.Recycle(context);

			context = ContextModel.Instance.GetContext();
			context.SetObjectArg(ContextArgType.TriggerBattleEntity, target);
			context.SetObjectArg(ContextArgType.CasterBattleEntity, self);
			context.SetObjectArg(ContextArgType.TargetBattleEntity, target);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntityBeHit, context);
			ContextModel.Instance.Recycle(context);
		}

		//套用特性。PoZhao
		if (resultData.Result.CheckFlag(BattleActionResult.PoZhao))
		{
			// PoZhao events fire whenever the PoZhao flag is set, whichever check path produced
			// it.
			Context context = ContextModel.Instance.GetContext();
			context.SetObjectArg(ContextArgType.TriggerBattleEntity, self);
			context.SetObjectArg(ContextArgType.CasterBattleEntity, self);
			context.SetObjectArg(ContextArgType.TargetBattleEntity, target);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesPoZhao, context);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesPoZhao, context);
			ContextModel.Instance.Recycle(context);
		}

		//套用特性。ForceEffect
		if (resultData.Result.CheckFlag(BattleActionResult.ForceEffect))
		{
			// The PoQi events are keyed to the ForceEffect flag.
			Context context = ContextModel.Instance.GetContext();
			context.SetObjectArg(ContextArgType.TriggerBattleEntity, self);
			context.SetObjectArg(ContextArgType.CasterBattleEntity, self);
			context.SetObjectArg(ContextArgType.TargetBattleEntity, target);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesPoQi, context);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesPoQi, context);
			ContextModel.Instance.Recycle(context);
		}

		//套用特性。命中
		if (performSuccess)
		{
			// Fires only when no configured check failed; in the built-in path performSuccess is
			// never cleared.
			Context context = ContextModel.Instance.GetContext();
			context.SetObjectArg(ContextArgType.TriggerBattleEntity, self);
			context.SetObjectArg(ContextArgType.CasterBattleEntity, self);
			context.SetObjectArg(ContextArgType.TargetBattleEntity, target);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesAllHit, context);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesAllHit, context);
			ContextModel.Instance.Recycle(context);
		}

		//暴擊
		if (resultData.TotalDamage > 0)
		{
			// Percentages become fractions, and the defender's resistance scales the attacker's
			// chance. For example, 30 crit and 20 resistance give 0.3 × 0.8 = 0.24, doubled to
			// 0.48 if the target has the BurstSeam state. Random.value below that sets Critical.
			float attackerValue = self.mChr.GetCurrentValue(CharacterPropertyType.CritHitChance) * 0.01f;
			float defenserValue = target.mChr.GetCurrentValue(CharacterPropertyType.AntiCriHitChance) * 0.01f;
			attackerValue *= (1 - defenserValue);

			// 如果有暴露破锁的话
			if (target.mChr.CheckModifierState(ModifierState.BurstSeam))
			{
				attackerValue *= 2;
			}

			if (UnityEngine.Random.value < attackerValue)
			{
				resultData.Result |= BattleActionResult.Critical;
			}
		}

		// This is the same object held as self.ResultData.
		return resultData;
	}

	/// <summary>
	/// 檢查能否使用此招。
	/// </summary>
	/// <returns></returns>
	public bool CanPerformMove(BattleEntity battleEntity, string martialID)
	{
		// Requires a zero cooldown for this move under the given skill, and SP at least SPCost.
		if (battleEntity.GetMartialMoveCD(martialID, this.ID) == 0
			&& battleEntity.SP >= GetProperty(MartialMovesProperty.SPCost))
		{
			int chrCurMp = battleEntity.mChr.GetCurrentValue(CharacterPropertyType.MP);
			int chrMaxMp = battleEntity.mChr.GetEffectiveMaxValue(CharacterPropertyType.MP);
			// The MP needed is MPCost percent of effective max MP plus half the Force level, in
			// integer math. For example, MPCost 10, max MP 500 and Force level 30 give 50 + 15 =
			// 65.
			int usingMp = GetProperty(MartialMovesProperty.MPCost) * chrMaxMp / 100
				+ battleEntity.mChr.GetMartialSkillEffectiveLevel((int)MartialSkillType.Force) / 2;

			if (chrCurMp >= usingMp)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 更新Formular ID
	/// </summary>
	/// <param name="oldID"></param>
	/// <param name="newID"></param>
	/// <returns></returns>
	public bool UpdateFormualrID(string oldID, string newID)
	{
		// Every matching field is replaced, not just the first; combo count, durations and stacks
		// delegate to VariableValue. Returns true if anything changed, and false when PerformInfo
		// is null.
		bool update = false;
		if (this.PerformInfo != null)
		{
			if (this.PerformInfo.HitFormularID != null && this.PerformInfo.HitFormularID.Equals(oldID))
			{
				update = true;
				this.PerformInfo.HitFormularID = newID;
			}

			if (this.PerformInfo.PoZhaoFormularID != null && this.PerformInfo.PoZhaoFormularID.Equals(oldID))
			{
				update = true;
				this.PerformInfo.PoZhaoFormularID = newID;
			}

			if (this.PerformInfo.ForcePenetrationFormularID != null && this.PerformInfo.ForcePenetrationFormularID.Equals(oldID))
			{
				update = true;
				this.PerformInfo.ForcePenetrationFormularID = newID;
			}

			if (this.PerformInfo.PhysicalDamageFormularID != null && this.PerformInfo.PhysicalDamageFormularID.Equals(oldID))
			{
				update = true;
				this.PerformInfo.PhysicalDamageFormularID = newID;
			}

			if (this.PerformInfo.ForceDamageFormularID != null && this.PerformInfo.ForceDamageFormularID.Equals(oldID))
			{
				update = true;
				this.PerformInfo.ForceDamageFormularID = newID;
			}

			if (this.PerformInfo.ComboCount != null && this.PerformInfo.ComboCount.UpdateFormualrID(oldID, newID))
			{
				update = true;
			}

			if (this.PerformInfo.PerformModifiers != null)
			{
				foreach (var modifier in this.PerformInfo.PerformModifiers)
				{
					if (modifier.Duration != null && modifier.Duration.UpdateFormualrID(oldID, newID))
					{
						update = true;
					}
					if (modifier.Stack != null && modifier.Stack.UpdateFormualrID(oldID, newID))
					{
						update = true;
					}
				}
			}
		}
		return update;
	}

	/// <summary>
	/// 更新Modifier ID
	/// </summary>
	/// <param name="oldID"></param>
	/// <param name="newID"></param>
	/// <returns></returns>
	public bool UpdateModifierID(string oldID, string newID)
	{
		// The == comparison on strings is null-safe, so modifiers without an ID are skipped unless
		// oldID is also null.
		bool update = false;
		if (this.PerformInfo != null)
		{
			if (this.PerformInfo.PerformModifiers != null)
			{
				foreach (var item in this.PerformInfo.PerformModifiers)
				{
					if (item.ModifierID == oldID)
					{
						update = true;
						item.ModifierID = newID;
					}
				}
			}
		}
		return update;
	}
}

/// <summary>
/// 招式數值屬性設定。
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MartialMovesPropertyAttribute : System.Attribute
{
	/// <summary>
	/// The flag is fixed at construction; the private setter keeps it read-only outside this class.
	/// </summary>
	public MartialMovesPropertyAttribute(bool showOnEditor)
	{
		this.ShowOnEditor = showOnEditor;
	}
	public bool ShowOnEditor { get; private set; }
}
/// <summary>
/// 招式數值顯示資訊。
/// </summary>
public class MartialMovesPropertyInfo
{
	/// <summary>
	/// 名稱
	/// </summary>
	public string Text;
	/// <summary>
	/// 以數字為底，自動新增%符號。
	/// </summary>
	public bool NeedAdd;
}
