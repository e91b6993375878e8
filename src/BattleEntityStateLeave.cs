/*
 * Moves the attacker back from wherever the move left it to its home slot from GetEntityPosition,
 * then goes to TurnEnd.
 */
using ByTheTale.StateMachine;
using UnityEngine;

/// <summary>
/// The attacker goes back to its place in the move's LeaveDuration (ms), then ends its turn.
/// </summary>
public class BattleEntityStateLeave : State
{
    BattleEntityView mEntityView;
    Vector3 mSrcPos;
    Vector3 mTargetPos;
    float mTime;
    float mDuration;

    public override void Enter()
    {
        base.Enter();
        mEntityView = GetMachine<BattleEntityView>();
        BattleAction action = mEntityView.mEntity.CurrentAction;
        mTime = 0;
        // A common action has no move, so the duration is 0 and the first Execute puts the fighter
        // home and ends the turn; 400 ms gives 0.4 s.
        mDuration = action.AtkMovesInfo != null ? action.AtkMovesInfo.GetProperty(MartialMovesProperty.LeaveDuration) * 0.001f : 0;
        mSrcPos = mEntityView.transform.localPosition;
        mTargetPos = BattleManager.Instance.GetEntityPosition(mEntityView.mEntity);
        // Passing null hides the trail that PreAct may have turned on.
        BattleManager.Instance.SetTail(mEntityView, null);
        // A fallen fighter still slides home, but without the leave animation.
        if (mEntityView.mEntity.IsAlive)
        {
            mEntityView.PlayAnim(AvatarAnimType.Leave);
        }
    }

    public override void Execute()
    {
        base.Execute();
        mTime += Time.deltaTime;
        mEntityView.transform.localPosition = Vector3.Lerp(mSrcPos, mTargetPos, mDuration > 0 ? mTime / mDuration : 1f);
        if (mTime >= mDuration)
        {
            machine.ChangeState<BattleEntityStateTurnEnd>();
        }
    }
}
