/*
 * Battle state with no behaviour of its own beyond the base State calls.
 */
using ByTheTale.StateMachine;
using UnityEngine;

public class BattleStatePrepare : State
{
    public override void Enter()
    {
        base.Enter();
    }

    public override void Execute()
    {
        base.Execute();
    }
}
