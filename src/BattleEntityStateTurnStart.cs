using ByTheTale.StateMachine;

/// <summary>
/// A fighter's turn begins: the turn counter moves on, cooldowns that end on this turn are freed,
/// any action left from defending goes back to the pool, then it takes a command.
/// </summary>
public class BattleEntityStateTurnStart : State
{
    public override void Enter()
    {
        base.Enter();
        BattleEntity entity = GetMachine<BattleEntityView>().mEntity;
        entity.mCurrentTurn++;
        entity.ValidMoveCD(entity.mCurrentTurn);
        entity.ValidCommonActionCD(entity.mCurrentTurn);
        entity.SetCurrentAction(null, false);
        entity.HasNextMove = false;
        machine.ChangeState<BattleEntityStateCommand>();
    }
}
