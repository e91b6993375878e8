/*
 * Holds the data for one battle action. BattleAction records what the action uses: the attack,
 * dodge and parry skill data, info and moves, the targets, projectile views, combo counters and
 * the body part hit. BattleActionResultData records the outcome: result flags, physical and force
 * damage, healing and injury. Both classes are cleared in place through Reset, so one instance can
 * serve action after action.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 存储了单次战斗行为中，应用的技能等相关信息
/// </summary>
public class BattleAction
{
    public BattleActionType ActionType;

    /// <summary>
    /// 攻击目标类型
    /// </summary>
    public BattleActionTargetType TargetType;

    /// <summary>
    /// 应用的武学（攻防化三者皆可）
    /// </summary>
    public MartialSkillData AtkMartialData;
    public MartialSkillData DodgeMartialData;
    public MartialSkillData ParryMartialData;

    public MartialSkillInfo AtkMartialInfo;
    public MartialSkillInfo DodgeMartialInfo;
    public MartialSkillInfo ParryMartialInfo;

    public MartialMovesInfo AtkMovesInfo;
    public MartialMovesInfo DodgeMovesInfo;
    public MartialMovesInfo ParryMovesInfo;

    /// <summary>
    /// 施招者位置
    /// </summary>
    public int CastPosition;

    /// <summary>
    /// 目标列表，可以是多个
    /// </summary>
    public List<BattleEntity> Targets;

    public List<ProjectileView> ProjectileViewList;

    /// <summary>
    /// 连击次数：连击1次，则会有2次攻防演出，连击2次，会有3次攻防演出
    /// </summary>
    public int ComboCount;
    /// <summary>
    /// Reset clears InCombo and ComboCount but leaves ChaseAttack, CastPosition, ActionType and
    /// TargetType as they were, so these keep their last values until they are assigned again.
    /// </summary>
    public bool InCombo;
    public int ChaseAttack;

    public CommonBattleAction CommonAction;

    public BodyPart AttackBodyPart;

    public bool Consumed;

    /// <summary>
    /// 重置战斗行为
    /// </summary>
    public void Reset()
    {
        AtkMartialData = ParryMartialData = DodgeMartialData = null;
        AtkMartialInfo = ParryMartialInfo = DodgeMartialInfo = null;
        AtkMovesInfo = ParryMovesInfo = DodgeMovesInfo = null;

        CommonAction = null;

        ComboCount = 0;
        InCombo = false;
        Consumed = false;
        // The lists are emptied, not replaced, so any reference to them stays valid. Reset throws
        // if ProjectileViewList or Targets was never assigned.
        ProjectileViewList.Clear();
        Targets.Clear();

        AttackBodyPart = null;
    }
}

/// <summary>
/// 行为结算，记录这个行为最终造成的结果
/// </summary>
public class BattleActionResultData
{
    public BattleActionResult Result;
    public bool EffectTarget;
    public bool SpecialParryTriggered;
    public bool SpecialDodgeTriggered;
    public bool SpecialForceTriggered;

    public int PhysicalDamage;
    public int ForceDamage;

    /// <summary>
    /// The total is computed on every read, for example 30 physical plus 12 force gives 42.
    /// </summary>
    public int TotalDamage => PhysicalDamage + ForceDamage;

    // 疗伤
    public int HealInjury;

    // 回血
    public int HealHP;

    public string InjuryID;
    /// <summary>
    /// Reset does not touch HealInjury or HealHP, so healing values persist until they are
    /// overwritten.
    /// </summary>
    public void Reset()
    {
        Result = BattleActionResult.None;

        PhysicalDamage = 0;
        ForceDamage = 0;

        InjuryID = null;
        EffectTarget = false;

        SpecialParryTriggered = false;
        SpecialDodgeTriggered = false;
        SpecialForceTriggered = false;
    }
}
