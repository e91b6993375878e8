/*
 * Waits 0.05 seconds of frame time and then moves the battle to BattleStateIdle; because mDuration
 * is reset in Enter, every entry waits again.
 */
using ByTheTale.StateMachine;
using UnityEngine;

public class BattleStateInit : State
{
    const float InitDuration = 0.05f;
    float mDuration;

    public override void Enter()
    {
        base.Enter();
        mDuration = 0;
    }

    public override void Execute()
    {
        base.Execute();

        mDuration += Time.deltaTime;
        if (mDuration >= InitDuration)
        {
            machine.ChangeState<BattleStateIdle>();
        }
    }
}
