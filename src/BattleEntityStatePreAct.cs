/*
 * Enter sets up the wind-up once and Execute only counts time, so anything started on entry, such
 * as the trail, stays on until Leave hides it.
 */
using ByTheTale.StateMachine;
using UnityEngine;

/// <summary>
/// The attacker plays the move's animation, with a clean result for the move; after its
/// PreAtkDuration (ms) the move lands (Action), or first waits for its projectiles. A common
/// action lands at once.
/// </summary>
public class BattleEntityStatePreAct : State
{
    BattleEntityView mEntityView;
    float mTime;
    float mDuration;

    public override void Enter()
    {
        base.Enter();
        mEntityView = GetMachine<BattleEntityView>();
        BattleAction action = mEntityView.mEntity.CurrentAction;
        // Cleared for each move so that flags from an earlier move or combo strike do not carry
        // into this one's result.
        mEntityView.mEntity.ResultData.Reset();
        mTime = 0;
        mDuration = 0;
        if (action.ActionType != BattleActionType.CommonAction)
        {
            AvatarAnimInfo animInfo = action.AtkMartialInfo.GetAnimInfo(action.AtkMovesInfo.GetAnimInfoID());
            mEntityView.PlayAnim(animInfo);
            BattleManager.Instance.SetTail(mEntityView, action.AtkMovesInfo);
            // PreAtkDuration is in ms, so 250 gives 0.25 s; it stays 0 for a common action.
            mDuration = animInfo.GetProperty(AvatarAnimProperty.PreAtkDuration) * 0.001f;
            // The specific move-start event fires before the generic one; both share one context,
            // which is recycled right after.
            var context = ContextModel.Instance.GetContext();
            context.SetObjectArg(ContextArgType.TriggerBattleEntity, mEntityView.mEntity);
            context.SetObjectArg(ContextArgType.CasterBattleEntity, mEntityView.mEntity);
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntitySpecificMovesStart, context);
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntityMovesStart, context);
            ContextModel.Instance.Recycle(context);
        }
    }

    public override void Execute()
    {
        base.Execute();
        mTime += Time.deltaTime;
        if (mTime >= mDuration)
        {
            // If the action holds any projectiles, the hit waits in WaitProjectDone until every
            // one has arrived.
            if (mEntityView.mEntity.CurrentAction.ProjectileViewList.Count > 0)
            {
                machine.ChangeState<BattleEntityStateWaitProjectDone>();
            }
            else
            {
                machine.ChangeState<BattleEntityStateAction>();
            }
        }
    }
}
