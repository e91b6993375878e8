using ByTheTale.StateMachine;

/// <summary>
/// A fighter waiting for its turn: the idle pose, or the fall when it is down.
/// </summary>
public class BattleEntityStateIdle : State
{
    public override void Enter()
    {
        base.Enter();
        var view = GetMachine<BattleEntityView>();
        if (view.mEntity == null)
        {
            return;
        }
        if (!view.mEntity.IsAlive)
        {
            machine.ChangeState<BattleEntityStateFall>();
            return;
        }
        view.transform.localPosition = BattleManager.Instance.GetEntityPosition(view.mEntity);
        view.PlayAnim(AvatarAnimType.Idle);
    }
}
