using ByTheTale.StateMachine;
using UnityEngine;

/// <summary>
/// A hit fighter plays its hurt animation (CurHurtType), knocked back by KnockbackOffset
/// (hundredths), for AnimHurtDuration seconds; then it stands again or falls.
/// </summary>
public class BattleEntityStateHurt : State
{
    protected BattleEntityView mEntityView;
    protected float mTime;
    protected float mDuration;

    public override void Enter()
    {
        base.Enter();
        mEntityView = GetMachine<BattleEntityView>();
        mTime = 0;
        mDuration = mEntityView.AnimHurtDuration;
        mEntityView.PlayAnim((AvatarAnimType)mEntityView.CurHurtType);
        Knockback();
    }

    protected void Knockback()
    {
        float back = mEntityView.KnockbackOffset * 0.01f * (mEntityView.mEntity.GetTeam() == 0 ? -1f : 1f);
        mEntityView.transform.localPosition += new Vector3(back, 0, 0);
    }

    public override void Execute()
    {
        base.Execute();
        mTime += Time.deltaTime;
        if (mTime >= mDuration)
        {
            if (mEntityView.mEntity.IsAlive)
            {
                machine.ChangeState<BattleEntityStateIdle>();
            }
            else
            {
                machine.ChangeState<BattleEntityStateFall>();
            }
        }
    }
}
