/*
 * Runs one battle entity's command turn. Enter either ends the turn at once (Busy or DianXue
 * modifier), gets an automatic command from the battle manager (auto battle or team 1), or
 * broadcasts for a command prompt; a dead actor falls instead and may end the battle. Execute
 * waits until the actor has a CurrentAction, charges a martial action's SP and MP costs once, then
 * moves the entity view and the battle manager into attack states.
 */
using UnityEngine;

public class BattleEntityStateCommand: ByTheTale.StateMachine.State
{
    private BattleEntity mActor;

    public override void Enter()
    {
        
        base.Enter();
        // Execute reads mActor, so Enter must run before it.
        mActor = GetMachine<BattleEntityView>().mEntity;
        mActor.SpeedValue = 0;
        if (mActor.IsAlive)
        {
            EventDispatcher.Broadcast("Battle.Action", mActor.ID, true);
            // An actor with either modifier skips its command: the entity goes to turn end and the
            // battle returns to idle.
            if (mActor.mChr.CheckModifierState(ModifierState.Busy) || mActor.mChr.CheckModifierState(ModifierState.DianXue))
            {
                machine.ChangeState<BattleEntityStateTurnEnd>();
                BattleManager.Instance.ChangeState<BattleStateIdle>();
                return;
            }
            // Team 1 entities are always commanded automatically, as is every entity while auto
            // battle is on.
            if (BattleManager.Instance.mAutoBattle || mActor.Team == 1)
            {
                BattleManager.Instance.AutoBattleCommand(mActor);
            }
            else
            {
                EventDispatcher.Broadcast("Battle.ShowCommand", mActor.ID);
            }
            EventDispatcher.Broadcast("Battle.SetBillboardVisible", mActor.ID, false);
        }
        else
        {
            machine.ChangeState<BattleEntityStateFall>();
            if (BattleManager.Instance.CheckOver())
            {
                BattleManager.Instance.ChangeState<BattleStateOver>();
            }
        }
    }
    
    public override void Execute()
    {
        base.Execute();

        if (mActor.CurrentAction != null)
        {
            var action = mActor.CurrentAction;

            if (action.ActionType == BattleActionType.Martial && !action.Consumed)
            {
                // Marking the action consumed before charging keeps repeated Execute calls from
                // charging SP and MP again while the action stays current.
                action.Consumed = true;
                var moveInfo = mActor.CurrentAction.AtkMovesInfo;
                int costSp = moveInfo.GetProperty(MartialMovesProperty.SPCost);
                // An SPCost of -1 drains all SP instead of subtracting.
                if (costSp != -1)
                {
                    mActor.SP -= costSp;
                }
                else
                {
                    mActor.SP = 0;
                }

                int maxMp = mActor.mChr.GetEffectiveMaxValue(CharacterPropertyType.MP);
                // The cost is a percentage of effective max MP plus half the martial skill level,
                // using integer division: MPCost 10 with max MP 200 gives 20, and level 7 adds 3,
                // for 23.
                int costMp = moveInfo.GetProperty(MartialMovesProperty.MPCost) * maxMp / 100 + mActor.mChr.GetMartialSkillEffectiveLevel(0) / 2;
                // Only a positive cost is subtracted and reported to modifiers.
                if (costMp > 0)
                {
                    int oldMp = mActor.mChr.GetCurrentValue(CharacterPropertyType.MP);
                    oldMp -= costMp;
                    mActor.mChr.SetStatRawValue(CharacterPropertyType.MP, oldMp);

                    if (mActor.mChr.ModifierIDMap != null)
                    {
                        foreach (var iter in mActor.mChr.ModifierIDMap)
                        {
                            var info = ModifierModel.Instance.GetModifierInfoByID(iter.Key);
                            // Only modifiers flagged RemoveAfterCombat get the ModifierCostMP
                            // trigger, once per modifier instance.
                            if (info.HasFlag(ModifierFlags.RemoveAfterCombat))
                            {
                                foreach (var id in iter.Value)
                                {
                                    Modifier modifier = ModifierModel.Instance.GetModifier(id);
                                    Context context = ContextModel.Instance.GetContext();
                                    context.SetObjectArg(ContextArgType.Modifier, modifier);
                                    context.SetObjectArg(ContextArgType.TriggerBattleEntity, mActor);
                                    context.SetIntArg(ContextArgType.CostMP, costMp);
                                    TriggerModel.Instance.TriggerEvent(CustomFunctionType.ModifierCostMP, context);
                                    // Each context taken from the pool is returned after its
                                    // trigger fires.
                                    ContextModel.Instance.Recycle(context);
                                }
                            }
                        }
                    }
                }
            }
            var entityView = BattleManager.Instance.GetEntityViewByID(mActor.ID);
            // CastPosition 1 goes straight to PreAct; any other value goes through Forward first.
            if (action.CastPosition == 1)
            {
                entityView.ChangeState<BattleEntityStatePreAct>();
            }
            else
            {
                entityView.ChangeState<BattleEntityStateForward>();
            }

            BattleManager.Instance.ChangeState<BattleStateAttack>();
        }
    }
}
