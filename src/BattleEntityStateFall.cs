using ByTheTale.StateMachine;

/// <summary>
/// A defeated fighter falls and stays down; the fall triggers fire once.
/// </summary>
public class BattleEntityStateFall : State
{
    public override void Enter()
    {
        base.Enter();
        var view = GetMachine<BattleEntityView>();
        view.PlayAnim(AvatarAnimType.Fall);
        var context = ContextModel.Instance.GetContext();
        context.SetObjectArg(ContextArgType.TriggerBattleEntity, view.mEntity);
        TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntityFall, context);
        ContextModel.Instance.Recycle(context);
    }
}
