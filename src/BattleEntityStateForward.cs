/*
 * Moves the attacker from where it stands to beside its first target over several frames, keeping
 * its progress in the entity's ForwardDuration, then hands the move to PreAct.
 */
using ByTheTale.StateMachine;
using UnityEngine;

/// <summary>
/// The attacker walks to its first target (plus the move's offset) in the move's ForwardDuration
/// (ms), then enters PreAct.
/// </summary>
public class BattleEntityStateForward : State
{
    BattleEntityView mEntityView;
    BattleEntity mEntity;
    Vector3 mSrcPos;
    Vector3 mTargetPos;
    float mDuration;

    public override void Enter()
    {
        base.Enter();
        mEntityView = GetMachine<BattleEntityView>();
        mEntity = mEntityView.mEntity;
        MartialMovesInfo moveInfo = mEntity.CurrentAction.AtkMovesInfo;
        mEntity.ForwardDuration = 0;
        mDuration = moveInfo.GetProperty(MartialMovesProperty.ForwardDuration) * 0.001f;

        // TargetOffest is in hundredths, so 150 gives 1.5 units; team 1 stands on the right, so
        // its offset is mirrored.
        Vector3 targetOffset = new Vector3(moveInfo.GetProperty(MartialMovesProperty.TargetOffest) * 0.01f, 0, 0);
        if (mEntity.GetTeam() == 1)
        {
            targetOffset *= -1f;
        }
        mSrcPos = mEntityView.transform.localPosition;
        mTargetPos = BattleManager.Instance.GetEntityViewByID(mEntity.CurrentAction.Targets[0].ID).transform.localPosition + targetOffset;
        // Keeps the attacker's own depth, which GetEntityPosition sets from Position.
        mTargetPos.z = mSrcPos.z;
        mEntityView.PlayAnim(AvatarAnimType.Forward);
    }

    public override void Execute()
    {
        base.Execute();
        mEntity.ForwardDuration += Time.deltaTime;
        // A zero duration jumps straight to the target; Vector3.Lerp clamps any fraction past 1.
        mEntityView.transform.localPosition = Vector3.Lerp(mSrcPos, mTargetPos, mDuration > 0 ? mEntity.ForwardDuration / mDuration : 1f);
        if (mEntity.ForwardDuration >= mDuration)
        {
            machine.ChangeState<BattleEntityStatePreAct>();
        }
    }
}
