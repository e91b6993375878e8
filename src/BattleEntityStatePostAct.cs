/*
 * Waits out the recovery after a move lands, then picks the attacker's next step in a fixed
 * priority; each branch in Execute returns, so the order of the checks decides which one wins.
 */
using ByTheTale.StateMachine;
using UnityEngine;

/// <summary>
/// After the move's PostAtkDuration (ms): the move-end triggers fire, then the fighter waits out a
/// counter attack, strikes again for a combo, goes on to the next move of the chain, or leaves.
/// </summary>
public class BattleEntityStatePostAct : State
{
    BattleEntityView mEntityView;
    BattleEntity mEntity;
    float mTime;
    float mDuration;

    public override void Enter()
    {
        base.Enter();
        mEntityView = GetMachine<BattleEntityView>();
        mEntity = mEntityView.mEntity;
        BattleAction action = mEntity.CurrentAction;
        mTime = 0;
        // A common action has no animation, so it decides on its first Execute.
        mDuration = 0;
        if (action.ActionType != BattleActionType.CommonAction)
        {
            // Milliseconds to seconds: 300 becomes 0.3 s.
            mDuration = action.AtkMartialInfo.GetAnimInfo(action.AtkMovesInfo.GetAnimInfoID()).GetProperty(AvatarAnimProperty.PostAtkDuration) * 0.001f;
        }
    }

    public override void Execute()
    {
        base.Execute();
        mTime += Time.deltaTime;
        if (mTime < mDuration)
        {
            return;
        }
        BattleAction action = mEntity.CurrentAction;
        if (action.ActionType != BattleActionType.CommonAction)
        {
            // These fire once per entry, since every path below leaves this state.
            var context = ContextModel.Instance.GetContext();
            context.SetObjectArg(ContextArgType.TriggerBattleEntity, mEntity);
            context.SetObjectArg(ContextArgType.CasterBattleEntity, mEntity);
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesEnd, context);
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesEnd, context);
            ContextModel.Instance.Recycle(context);
        }

        BattleEntity counter = BattleManager.Instance.CounterEntity;
        // A counter comes first: this fighter waits in BeCounterAttack while the counterer's view
        // enters PreCounter, which finds its target through BeCounterAttack.
        if (mEntity.BeCounterAttack && counter != null)
        {
            machine.ChangeState<BattleEntityStateBeCounterAttack>();
            BattleManager.Instance.GetEntityViewByID(counter.ID).ChangeState<BattleEntityStatePreCounter>();
            return;
        }
        // Nothing more to do once the attacker or all of its targets are down.
        if (!mEntity.IsAlive || !action.Targets.Exists(t => t.IsAlive))
        {
            machine.ChangeState<BattleEntityStateLeave>();
            return;
        }
        // ComboCount is the number of extra strikes left, set by a Combo attack effect, and
        // ChaseAttack counts those made; with ComboCount 2, two Chase strikes come before the
        // chain is looked at.
        if (action.InCombo && action.ComboCount > 0)
        {
            action.ComboCount--;
            action.ChaseAttack++;
            machine.ChangeState<BattleEntityStateChase>();
            return;
        }
        if (mEntity.HasNextMove)
        {
            // Follows NextMove to the chain's next move and records whether that one chains
            // further, where -1 ends the chain.
            action.AtkMovesInfo = action.AtkMartialInfo.GetMovesInfo(action.AtkMovesInfo.GetProperty(MartialMovesProperty.NextMove));
            mEntity.HasNextMove = action.AtkMovesInfo.GetProperty(MartialMovesProperty.NextMove) != -1;
            int castPosition = action.AtkMovesInfo.GetProperty(MartialMovesProperty.CastPosition);
            // A move cast from another position walks again through Forward; the same position
            // strikes at once through Chase.
            if (action.CastPosition != castPosition)
            {
                action.CastPosition = castPosition;
                machine.ChangeState<BattleEntityStateForward>();
                return;
            }
            machine.ChangeState<BattleEntityStateChase>();
            return;
        }
        machine.ChangeState<BattleEntityStateLeave>();
    }
}
