using ByTheTale.StateMachine;

/// <summary>
/// A fighter's turn ends: its action goes back to the pool and the gauges fill again. A counter
/// attack instead hands the turn back to the fighter it answered.
/// </summary>
public class BattleEntityStateTurnEnd : State
{
    public override void Enter()
    {
        base.Enter();
        BattleEntity entity = GetMachine<BattleEntityView>().mEntity;
        bool counter = entity.CurrentAction != null && entity.CurrentAction.ActionType == BattleActionType.CounterAttack;
        BattleEntity countered = counter ? entity.CurrentAction.Targets[0] : null;
        entity.SetCurrentAction(null, false);
        EventDispatcher.Broadcast("Battle.Action", entity.ID, false);
        machine.ChangeState<BattleEntityStateIdle>();
        if (counter)
        {
            BattleManager.Instance.CounterEntity = null;
            countered.BeCounterAttack = false;
            BattleManager.Instance.GetEntityViewByID(countered.ID).ChangeState<BattleEntityStateBeCounterAttack>();
        }
        else if (!BattleManager.Instance.IsOver)
        {
            BattleManager.Instance.ChangeState<BattleStateIdle>();
        }
    }
}
