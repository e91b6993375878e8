/*
 * Resolves one entity's battle action within a single state entry. A common action goes to
 * BattleManager.DoCommonAction. An attack is performed against each target in turn, and its
 * outcome (dodge, parry, hit or force resistance) is logged, animated and fed to triggers.
 * OnDodge, OnParry and OnForceResist each make sure the defender has a BattleAction, append a
 * description, show floating text, fire miss triggers and move the defender's view into a reaction
 * state, while hits move it into BattleEntityStateHurt. Equipment whose OnCollision returns true
 * is queued in BattleManager.BrokenEquipmentMap, which BattleStateIdle later empties.
 */
using System;
using System.Text;
using ByTheTale.StateMachine;
using UnityEngine;

//------------------------------
// 行动系统
//------------------------------
public class BattleEntityStateAction : State
{
    /// <summary>
    /// Set at the start of Enter from the owning machine, and read by OnParry, OnDodge and
    /// OnForceResist, so those helpers can only run after Enter has set them.
    /// </summary>
    BattleEntityView mEntityView;
    BattleEntity mEntity;

    public override void Enter()
    {
        base.Enter();

        mEntityView = GetMachine<BattleEntityView>();
        mEntity = mEntityView.mEntity;

        BattleAction action = mEntity.CurrentAction;
        // A CommonAction skips all combat resolution: it is done, then goes straight to PostAct.
        if (action.ActionType != BattleActionType.CommonAction)
        {
            MartialMovesInfo atkMovesInfo = action.AtkMovesInfo;
            MartialSkillInfo atkMartialInfo = action.AtkMartialInfo;

            // Read once and passed to OnParry, where the value 7 selects the hidden-variant parry
            // and force-defence texts.
            int attackSkillType = atkMovesInfo.SkillType;
            string atkName = mEntity.mChr.GetName();
            // Weapon names default to empty, so for an unarmed fighter the AtkWeapon and DefWeapon
            // placeholders in the record become empty text.
            string atkWeaponName = string.Empty;
            var atkWeapon = mEntity.mChr.GetWeapon();
            if (atkWeapon != null)
            {
                atkWeaponName = atkWeapon.GetName();
            }
            // The chase line is appended once per action, before any target is resolved.
            if (action.ChaseAttack > 0)
            {
                string chaseAttackString = Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleChaseAttack);
                chaseAttackString = chaseAttackString.ReplaceParam("Attacker", atkName);
                BattleManager.Instance.AppendBattleDesc(chaseAttackString);
            }

            // The cast description is appended once for the whole action, not once per target.
            string castMsg = action.AtkMartialInfo.GetMovesText(atkMovesInfo.ID, "CastDesc");
            BattleManager.Instance.AppendBattleDesc(castMsg);
            // Targets are resolved in list order, and each gets its own Perform call, reaction,
            // disarm check and battle record.
            for (int i = 0; i < action.Targets.Count; i++)
            {
                BattleEntity tarEntity = action.Targets[i];
                // The target's view is looked up by entity ID; it is used for the hurt-state
                // checks and for placing the hit effect.
                var tarEntityView = BattleManager.Instance.GetEntityViewByID(tarEntity.ID);

                string tarName = tarEntity.mChr.GetName();
                string tarWeaponName = string.Empty;
                var tarWeapon = tarEntity.mChr.GetWeapon();
                if (tarWeapon != null)
                {
                    tarWeaponName = tarWeapon.GetName();
                }

                // Perform computes the outcome for this attacker and target pair. The flags are
                // then tested in priority order: Dodge first, then Parry, then a hit, and force
                // resistance only when none of those apply.
                BattleActionResultData resultData = atkMovesInfo.Perform(mEntity, tarEntity);
                if (resultData.Result.CheckFlag(BattleActionResult.Dodge))
                {
                    OnDodge(tarEntity, resultData);
                }
                else if (resultData.Result.CheckFlag(BattleActionResult.Parry))
                {
                    OnParry(tarEntity, attackSkillType, atkWeapon, resultData);
                }
                else if (resultData.TotalDamage > 0 || !resultData.Result.CheckFlag(BattleActionResult.ForceResist))
                {
                    // A result reaches this branch when its damage is positive or ForceResist is
                    // not set. For example, ForceResist with 0 damage goes to OnForceResist, but
                    // ForceResist with 30 damage still lands here. Only OneEnemy and AllEnemy
                    // actions apply a hit; other target types skip it but still get the disarm
                    // check and record below.
                    if (action.TargetType == BattleActionTargetType.OneEnemy ||
                        action.TargetType == BattleActionTargetType.AllEnemy)
                    {
                        // Positive damage goes through DoDamage, and the returned result replaces
                        // resultData for the EffectTarget check and the record. A zero-damage hit
                        // only appends the move's HitDesc, and only when that text is non-empty.
                        if (resultData.TotalDamage > 0)
                        {
                            resultData = SingletonMonoBehaviour<MartialSkillModel>.Instance.DoDamage(mEntity,
                            tarEntity, resultData);
                        }
                        else
                        {
                            string hitMsg = atkMartialInfo.GetMovesText(atkMovesInfo.ID, "HitDesc");
                            if (!String.IsNullOrEmpty(hitMsg))
                            {
                                BattleManager.Instance.AppendBattleDesc(hitMsg);
                            }
                        }
                        // The hurt reaction is skipped when the target is already in
                        // BattleEntityStateHurt or changing into it, so a later hit does not
                        // restart it. Skipping it also skips the hit effect and equipment wear for
                        // this hit.
                        if (resultData.EffectTarget && !tarEntityView.IsChangingState<BattleEntityStateHurt>() &&
                            !tarEntityView.IsCurrentState<BattleEntityStateHurt>())
                        {
                            // BodyHurtAnimType indexes HurtAnimSlot, which names the container
                            // slot where the hit effect appears.
                            int move_hurt_type = atkMovesInfo.GetProperty(MartialMovesProperty.BodyHurtAnimType);
                            var fxHitObj = BattleManager.Instance.GenerateHitEffect();
                            string hurtSlot = SingletonMonoBehaviour<BattleModel>.Instance.mGameData.HurtAnimSlot[move_hurt_type];
                            fxHitObj.position = tarEntityView.mContainer[hurtSlot].transform.position;
                            // The effect instance is passed to ReleaseInstance with a 1-second
                            // argument instead of being destroyed here.
                            Singleton<ResourcesManager>.Instance.ReleaseInstance(fxHitObj.gameObject, 1f);

                            // Stores the hurt type shifted by 6; for example, BodyHurtAnimType 2
                            // gives CurHurtType 8.
                            tarEntityView.CurHurtType = move_hurt_type + 6;

                            int animInfoID = atkMovesInfo.GetAnimInfoID();
                            AvatarAnimInfo animInfo = atkMartialInfo.GetAnimInfo(animInfoID);
                            // PostAtkDuration is scaled by 0.001, so a stored 500 gives 0.5
                            // seconds of hurt animation.
                            tarEntityView.AnimHurtDuration = animInfo.GetProperty(AvatarAnimProperty.PostAtkDuration) * 0.001f;
                            tarEntityView.KnockbackOffset = atkMovesInfo.GetProperty(MartialMovesProperty.KnockbackOffset);
                            // Duration, hurt type and knockback are set on the view before
                            // ChangeState, so they are already in place when the target switches
                            // state.
                            tarEntityView.ChangeState<BattleEntityStateHurt>();

                            // Only weapon or unarmed attacks wear equipment. The attacker's weapon
                            // and the defender's armor are tested against each other, and either
                            // can break independently. Items are keyed by ID, so a second break of
                            // the same item in one action just overwrites its entry.
                            if (atkMovesInfo.CheckAttackType(MartialMovesAttackType.WeaponAttack) ||
                            atkMovesInfo.CheckAttackType(MartialMovesAttackType.UnarmedAttack))
                            {
                                var tarArmor = tarEntity.mChr.GetArmor();
                                if (atkWeapon != null
                                && atkWeapon.OnCollision(tarArmor))
                                {
                                    BattleManager.Instance.BrokenEquipmentMap[atkWeapon.ID] = atkWeapon;
                                }
                                
                                if (tarArmor != null
                                    && tarArmor.OnCollision(atkWeapon))
                                {
                                    BattleManager.Instance.BrokenEquipmentMap[tarArmor.ID] = tarArmor;
                                }
                            }
                        }
                    }
                }
                else
                {
                    OnForceResist(tarEntity, resultData);
                }

                // Disarm is handled after the reaction, so OnParry can still compare against
                // DroppedWeapon. The flag is cleared so the drop is processed only once. A team 0
                // entity gets the dropped weapon back in its backpack, and the equipped active
                // moves are rebuilt from the character after the weapon is removed.
                if (tarEntity.BeDisarm)
                {
                    tarEntity.BeDisarm = false;
                    tarEntity.mChr.UnEquipItem(tarEntity.DroppedWeapon);
                    if (tarEntity.Team == 0)
                    {
                        SingletonMonoBehaviour<ItemModel>.Instance.TryAddBackpackItem(tarEntity.DroppedWeapon, 1, false, false);
                    }
                    tarEntity.EquipedActiveMovesList.Clear();
                    tarEntity.mChr.GetEquipedActiveMoves(tarEntity.EquipedActiveMovesList);
                }

                // The block scopes the temporary Zstring values made from the two damage numbers
                // below.
                using (Zstring.Block())
                {
                    // The placeholders in the final description builder are filled per target with
                    // both names, both weapon names, both damage values and the localized body
                    // part, then broadcast as one record.
                    StringBuilder sb = BattleManager.Instance.GetFinalBattleStringBuilder();

                    sb.ReplaceParam("Attacker", atkName);
                    sb.ReplaceParam("Defender", tarName);
                    sb.ReplaceParam("AtkWeapon", atkWeaponName);
                    sb.ReplaceParam("DefWeapon", tarWeaponName);
                    sb.ReplaceParam("PhysicalDamage", (Zstring)resultData.PhysicalDamage);
                    sb.ReplaceParam("ForceDamage", (Zstring)resultData.ForceDamage);
                    string sAtkBodyPart = Singleton<LocalizationManager>.Instance.GetText(action.AttackBodyPart.TextID);
                    sb.ReplaceParam("BodyPart", sAtkBodyPart);

                    EventDispatcher.Broadcast("Battle.AddRecord", sb.ToString());
                    // Cleared after the broadcast, so the next target's record starts empty.
                    sb.Clear();

                }
            }

            // Screen shake happens once per action, after all targets, not once per hit.
            if (atkMovesInfo.ShakeScene)
            {
                BattleManager.Instance.Shake();
            }
        }
        else
        {
            // A common action skips Perform, reactions and per-target records entirely.
            BattleManager.Instance.DoCommonAction(mEntity, action.CommonAction);
        }

        // Reached on both paths; since Enter does all the work at once, the machine leaves this
        // state immediately.
        machine.ChangeState<BattleEntityStatePostAct>();
    }
    /// <summary>
    /// Reaction for a parried attack, called from Enter with the attacker's skill type and weapon.
    /// It fills the defender's parry data and logs a message. It also applies any force damage that
    /// gets past the parry, fires triggers, wears both weapons and puts the defender into
    /// BattleEntityStateParry.
    /// </summary>
    void OnParry(BattleEntity targetEntity, int attackSkillType, ItemData atkWeapon, BattleActionResultData resultData)
    {

        BattleEntityView tarView = BattleManager.Instance.GetEntityViewByID(targetEntity.ID);
        MartialSkillInfo atkMartialInfo = mEntity.CurrentAction.AtkMartialInfo;
        MartialMovesInfo atkMovesInfo = mEntity.CurrentAction.AtkMovesInfo;

        var tarWeapon = targetEntity.mChr.GetWeapon();
        // Stays 0 for an unarmed defender; like equip types 2 and 6, that leads to the unarmed
        // parry messages below.
        int tarWeaponEquipType = 0;
        if (tarWeapon != null)
        {
            tarWeaponEquipType = tarWeapon.GetProperty(ItemProperty.EquipType);
        }

        // A defender with no current action gets one from BattleManager.GetBattleAction, so the
        // parry fields have an object to live on; later lines read them back through
        // targetEntity.CurrentAction.
        BattleAction tarAction;
        if (targetEntity.CurrentAction != null)
        {
            tarAction = targetEntity.CurrentAction;
        }
        else
        {
            tarAction = BattleManager.Instance.GetBattleAction();
            targetEntity.SetCurrentAction(tarAction, false);
        }

        // The defender's parry skill, plus a random normal move chosen with argument 2, supplies
        // the CastDesc text used as a fallback message.
        tarAction.ParryMartialData = targetEntity.mChr.GetUsingParrySkill();
        tarAction.ParryMartialInfo = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(tarAction.ParryMartialData.ID);
        tarAction.ParryMovesInfo = tarAction.ParryMartialData.GetRandomNormalMove(2);

        // Message fallback order is the attacker's MissDesc first. If that is empty, skill type 7
        // uses the hidden parry texts, while other types try the defender's parry move CastDesc
        // and then the generic weapon or unarmed parry text. No message is appended when a special
        // parry fired.
        if (!resultData.SpecialParryTriggered)
        {
            string parryMsg = atkMartialInfo.GetMovesText(atkMovesInfo.ID, "MissDesc");
            if (string.IsNullOrEmpty(parryMsg))
            {
                if (attackSkillType == 7)
                {
                    if (tarWeapon != null && tarWeaponEquipType != 2 && tarWeaponEquipType != 6)
                    {
                        parryMsg = SingletonMonoBehaviour<BattleModel>.Instance.GetWeaponParryHiddenMsg();
                    }
                    else
                    {
                        parryMsg = SingletonMonoBehaviour<BattleModel>.Instance.GetUnarmedParryHiddenMsg();
                    }
                }
                else
                {
                    parryMsg = targetEntity.CurrentAction.ParryMartialInfo.GetMovesText(targetEntity.CurrentAction.ParryMovesInfo.ID, "CastDesc");
                    if (string.IsNullOrEmpty(parryMsg))
                    {
                        if (tarWeapon != null && tarWeaponEquipType != 2 && tarWeaponEquipType != 6)
                        {
                            parryMsg = SingletonMonoBehaviour<BattleModel>.Instance.GetWeaponParryMsg();
                        }
                        else
                        {
                            parryMsg = SingletonMonoBehaviour<BattleModel>.Instance.GetUnarmedParryMsg();
                        }
                    }
                }
            }
            BattleManager.Instance.AppendBattleDesc(parryMsg);
        }
        // The floating parry text over the defender is shown even when a special parry fired.
        string parryString = Singleton<LocalizationManager>.Instance.GetText(SingletonMonoBehaviour<BattleModel>.Instance.mGameData.ParryTextID);
        EventDispatcher.Broadcast<int, string>("Battle.AddHurt0", targetEntity.ID, parryString);

        // Force damage that passes the parry is applied with the same result data. With no force
        // damage, ForceResist set and no special force trigger, a random force-defence line is
        // appended instead, drawn from the hidden list for skill type 7.
        if (resultData.ForceDamage > 0)
        {
            SingletonMonoBehaviour<MartialSkillModel>.Instance.DoDamage(mEntity, targetEntity, resultData);
        }
        else if (resultData.Result.CheckFlag(BattleActionResult.ForceResist) && !resultData.SpecialForceTriggered)
        {
            //在对方确实会防转的情况下打印文本
            if (attackSkillType != 7)
            {
                // Integer Random.Range excludes the upper bound, so the index stays inside the
                // array; a length of 3 yields 0, 1 or 2.
                int defenceIndex = UnityEngine.Random.Range(0, ConstText.BattleForceDefence.Length);
                string forceDefence = Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleForceDefence[defenceIndex]);
                BattleManager.Instance.AppendBattleDesc(forceDefence);
            }
            else
            {
                int defenceIndex = UnityEngine.Random.Range(0, ConstText.BattleHiddenForceDefence.Length);
                string forceDefence = Singleton<LocalizationManager>.Instance.GetText(ConstText.BattleHiddenForceDefence[defenceIndex]);
                BattleManager.Instance.AppendBattleDesc(forceDefence);
            }
            string forceResistString = Singleton<LocalizationManager>.Instance.GetText(SingletonMonoBehaviour<BattleModel>.Instance.mGameData.ForceResistTextID);
            EventDispatcher.Broadcast<int, string>("Battle.AddHurt0", targetEntity.ID, forceResistString);
        }

        // Two trigger contexts are used. The parry event names the defender as trigger entity,
        // while the miss events name the attacker. Each context is given back through Recycle
        // right after its triggers fire.
        var context = SingletonMonoBehaviour<ContextModel>.Instance.GetContext();
        context.SetObjectArg(ContextArgType.TriggerBattleEntity, targetEntity);
        context.SetObjectArg(ContextArgType.CasterBattleEntity, mEntity);
        context.SetObjectArg(ContextArgType.TargetBattleEntity, targetEntity);
        SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntityParry, context);
        SingletonMonoBehaviour<ContextModel>.Instance.Recycle(context);

        context = SingletonMonoBehaviour<ContextModel>.Instance.GetContext();
        context.SetObjectArg(ContextArgType.TriggerBattleEntity, mEntity);
        context.SetObjectArg(ContextArgType.CasterBattleEntity, mEntity);
        context.SetObjectArg(ContextArgType.TargetBattleEntity, targetEntity);
        SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesMiss, context);
        SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesMiss, context);
        SingletonMonoBehaviour<ContextModel>.Instance.Recycle(context);

        //Weapon and armor wearing
        if (atkMovesInfo.CheckAttackType(MartialMovesAttackType.WeaponAttack) ||
            atkMovesInfo.CheckAttackType(MartialMovesAttackType.UnarmedAttack))
        {
            // Attacker and defender weapons are tested against each other in both directions.
            if (atkWeapon != null 
                && atkWeapon.OnCollision(tarWeapon))
            {
                BattleManager.Instance.BrokenEquipmentMap[atkWeapon.ID] = atkWeapon;
            }

            if (tarWeapon != null 
                && tarWeapon.OnCollision(atkWeapon))
            {
                // When the defender's weapon is also its DroppedWeapon, it is not queued for
                // breaking; its Durability is set to 1 instead, and Enter's disarm step then
                // unequips it.
                if (targetEntity.DroppedWeapon == null || targetEntity.DroppedWeapon.ID != tarWeapon.ID)
                {
                    BattleManager.Instance.BrokenEquipmentMap[tarWeapon.ID] = tarWeapon;
                }
                else
                {
                    targetEntity.DroppedWeapon.Properties["Durability"] = 1;
                }
            }
        }

        int animInfoID = atkMovesInfo.GetAnimInfoID();
        AvatarAnimInfo animInfo = atkMartialInfo.GetAnimInfo(animInfoID);
        // Uses the same millisecond-to-second scaling as the hurt duration, so a stored 400
        // becomes 0.4 seconds of parry animation.
        tarView.AnimParryDuration = animInfo.GetProperty(AvatarAnimProperty.PostAtkDuration) * 0.001f;
        int move_hurt_type = atkMovesInfo.GetProperty(MartialMovesProperty.BodyHurtAnimType);
        // The parry effect appears at the same hurt slot a hit would use, and knockback is set
        // before the state change.
        var fxHitObj = BattleManager.Instance.GenerateParryEffect();
        string hurtSlot = SingletonMonoBehaviour<BattleModel>.Instance.mGameData.HurtAnimSlot[move_hurt_type];
        fxHitObj.position = tarView.mContainer[hurtSlot].transform.position;
        Singleton<ResourcesManager>.Instance.ReleaseInstance(fxHitObj.gameObject, 1f);
        tarView.KnockbackOffset = atkMovesInfo.GetProperty(MartialMovesProperty.KnockbackOffset);
        tarView.ChangeState<BattleEntityStateParry>();
    }

    /// <summary>
    /// Reaction for a dodged attack: it fills the defender's dodge skill and move, logs a message,
    /// shows floating text, fires dodge and miss triggers and switches the defender to
    /// BattleEntityStateDodge. Unlike a parry, it has no force damage, equipment wear, effect or
    /// knockback.
    /// </summary>
    void OnDodge(BattleEntity targetEntity, BattleActionResultData resultData)
    {
        BattleEntityView tarView = BattleManager.Instance.GetEntityViewByID(targetEntity.ID);
        MartialSkillInfo atkMartialInfo = mEntity.CurrentAction.AtkMartialInfo;
        MartialMovesInfo atkMovesInfo = mEntity.CurrentAction.AtkMovesInfo;

        BattleAction tarAction;
        if (targetEntity.CurrentAction != null)
        {
            tarAction = targetEntity.CurrentAction;
        }
        else
        {
            tarAction = BattleManager.Instance.GetBattleAction();
            targetEntity.SetCurrentAction(tarAction, false);
        }

        // The dodge skill is looked up by type 1, and a random normal move chosen with argument 1
        // supplies the fallback CastDesc.
        tarAction.DodgeMartialData = targetEntity.mChr.GetMartialSkillByType(1, true);
        tarAction.DodgeMartialInfo = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(tarAction.DodgeMartialData.ID);
        tarAction.DodgeMovesInfo = tarAction.DodgeMartialData.GetRandomNormalMove(1);

        // The attacker's MissDesc is used first, with the defender's dodge move CastDesc as
        // fallback. No message is appended when a special dodge fired.
        if (!resultData.SpecialDodgeTriggered)
        {
            string dodgeMsg = atkMartialInfo.GetMovesText(atkMovesInfo.ID, "MissDesc");
            if (string.IsNullOrEmpty(dodgeMsg))
            {
                dodgeMsg = targetEntity.CurrentAction.DodgeMartialInfo.GetMovesText(targetEntity.CurrentAction.DodgeMovesInfo.ID, "CastDesc");
            }
            BattleManager.Instance.AppendBattleDesc(dodgeMsg);
        }
        string dodgeString = Singleton<LocalizationManager>.Instance.GetText(SingletonMonoBehaviour<BattleModel>.Instance.mGameData.DodgeTextID);
        EventDispatcher.Broadcast<int, string>("Battle.AddHurt0", targetEntity.ID, dodgeString);

        // The dodge event names the defender as trigger entity; the miss events that follow name
        // the attacker.
        var context = SingletonMonoBehaviour<ContextModel>.Instance.GetContext();
        context.SetObjectArg(ContextArgType.TriggerBattleEntity, targetEntity);
        context.SetObjectArg(ContextArgType.CasterBattleEntity, mEntity);
        context.SetObjectArg(ContextArgType.TargetBattleEntity, targetEntity);
        SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntityDodge, context);
        SingletonMonoBehaviour<ContextModel>.Instance.Recycle(context);

        context = SingletonMonoBehaviour<ContextModel>.Instance.GetContext();
        context.SetObjectArg(ContextArgType.TriggerBattleEntity, mEntity);
        context.SetObjectArg(ContextArgType.CasterBattleEntity, mEntity);
        context.SetObjectArg(ContextArgType.TargetBattleEntity, targetEntity);
        SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesMiss, context);
        SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesMiss, context);
        SingletonMonoBehaviour<ContextModel>.Instance.Recycle(context);

        int animInfoID = atkMovesInfo.GetAnimInfoID();
        AvatarAnimInfo animInfo = atkMartialInfo.GetAnimInfo(animInfoID);
        // Seconds of dodge animation, scaled from PostAtkDuration by 0.001.
        tarView.AnimDodgeDuration = animInfo.GetProperty(AvatarAnimProperty.PostAtkDuration) * 0.001f;

        tarView.ChangeState<BattleEntityStateDodge>();
    }

    /// <summary>
    /// Reaction used when ForceResist is set and no damage got through. It fires only the miss
    /// triggers, with the attacker as trigger entity, and reuses the parry animation state,
    /// AnimParryDuration and the parry effect.
    /// </summary>
    void OnForceResist(BattleEntity targetEntity, BattleActionResultData resultData)
    {
        BattleEntityView tarView = BattleManager.Instance.GetEntityViewByID(targetEntity.ID);
        MartialSkillInfo atkMartialInfo = mEntity.CurrentAction.AtkMartialInfo;
        MartialMovesInfo atkMovesInfo = mEntity.CurrentAction.AtkMovesInfo;

        // Only makes sure the defender has an action; no dodge or parry skill data is filled here.
        if (targetEntity.CurrentAction == null)
        {
            BattleAction tarAction = BattleManager.Instance.GetBattleAction();
            targetEntity.SetCurrentAction(tarAction, false);
        }

        // Only the attacker's MissDesc is used, with no fallback text, and nothing is appended
        // when a special force trigger fired.
        if (!resultData.SpecialForceTriggered)
        {
            string forceResistMsg = atkMartialInfo.GetMovesText(atkMovesInfo.ID, "MissDesc");
            BattleManager.Instance.AppendBattleDesc(forceResistMsg);
        }
        string forceResistString = Singleton<LocalizationManager>.Instance.GetText(SingletonMonoBehaviour<BattleModel>.Instance.mGameData.ForceResistTextID);
        EventDispatcher.Broadcast<int, string>("Battle.AddHurt0", targetEntity.ID, forceResistString);

        var context = SingletonMonoBehaviour<ContextModel>.Instance.GetContext();
        context.SetObjectArg(ContextArgType.TriggerBattleEntity, mEntity);
        context.SetObjectArg(ContextArgType.CasterBattleEntity, mEntity);
        context.SetObjectArg(ContextArgType.TargetBattleEntity, targetEntity);
        SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesMiss, context);
        SingletonMonoBehaviour<TriggerModel>.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesMiss, context);
        SingletonMonoBehaviour<ContextModel>.Instance.Recycle(context);

        int animInfoID = atkMovesInfo.GetAnimInfoID();
        AvatarAnimInfo animInfo = atkMartialInfo.GetAnimInfo(animInfoID);
        tarView.AnimParryDuration = animInfo.GetProperty(AvatarAnimProperty.PostAtkDuration) * 0.001f;

        int move_hurt_type = atkMovesInfo.GetProperty(MartialMovesProperty.BodyHurtAnimType);
        var fxHitObj = BattleManager.Instance.GenerateParryEffect();
        string hurtSlot = SingletonMonoBehaviour<BattleModel>.Instance.mGameData.HurtAnimSlot[move_hurt_type];
        fxHitObj.position = tarView.mContainer[hurtSlot].transform.position;
        Singleton<ResourcesManager>.Instance.ReleaseInstance(fxHitObj.gameObject, 1f);
        tarView.KnockbackOffset = atkMovesInfo.GetProperty(MartialMovesProperty.KnockbackOffset);
        tarView.ChangeState<BattleEntityStateParry>();
    }

    /// <summary>
    /// Execute adds nothing of its own, because Enter already changes state.
    /// </summary>
    public override void Execute()
    {
        base.Execute();
    }
}
