/*
 * Final battle state; it only runs the base State calls.
 */
using ByTheTale.StateMachine;
using UnityEngine;

public class BattleStateOver : State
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
