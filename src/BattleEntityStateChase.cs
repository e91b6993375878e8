/*
 * Slides the entity over 0.06 seconds from its current spot to a point beside its first target,
 * then switches to BattleEntityStatePreAct.
 */
using ByTheTale.StateMachine;
using UnityEngine;

public class BattleEntityStateChase : State
{
    BattleEntity mEntity;
    BattleEntityView mEntityView;

    Vector3 mSrcPos;
    Vector3 mTargetPos;

    const float mForwardDuration = 0.06f;

    public override void Enter()
    {
        base.Enter();

        mEntityView = GetMachine<BattleEntityView>();
        mEntity = mEntityView.mEntity;
        Vector3 targetPos = BattleManager.Instance.GetEntityViewByID(
            mEntity.CurrentAction.Targets[0].ID).transform.localPosition;
        MartialMovesInfo moveInfo = mEntity.CurrentAction.AtkMovesInfo;
        mEntity.ForwardDuration = 0;

        // TargetOffest is scaled by 0.01 and mirrored for team 1: a value of 150 gives +1.5 on x,
        // or -1.5 on team 1.
        Vector3 targetOffset = new Vector3(
            moveInfo.GetProperty(MartialMovesProperty.TargetOffest) * 0.01f,
                0, 0);
        if (mEntity.GetTeam() == 1)
        {
            targetOffset *= -1f;
        }
        mTargetPos = targetPos + targetOffset;

        mSrcPos = mEntityView.transform.localPosition;

        // z坐标恒定不变
        mTargetPos.z = mSrcPos.z;
        // When the entity is already in place, the timer starts full, so the first Execute
        // switches state at once.
        if (mSrcPos == mTargetPos)
        {
            mEntity.ForwardDuration = mForwardDuration;
        }
    }

    public override void Execute()
    {
        base.Execute();

        mEntity.ForwardDuration += Time.deltaTime;

        // The ratio can pass 1 on the last frame; Vector3.Lerp clamps it, so the entity stops
        // exactly on the target.
        float percentage = mEntity.ForwardDuration / mForwardDuration;
        mEntityView.transform.localPosition = Vector3.Lerp(mSrcPos, mTargetPos, percentage);

        if (mEntity.ForwardDuration >= mForwardDuration)
        {
            machine.ChangeState<BattleEntityStatePreAct>();
        }
    }
}
