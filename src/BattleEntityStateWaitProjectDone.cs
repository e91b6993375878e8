using ByTheTale.StateMachine;

/// <summary>
/// Waits until every projectile of the current action has arrived, then the move lands.
/// </summary>
public class BattleEntityStateWaitProjectDone : State
{
    public override void Execute()
    {
        base.Execute();
        var projectiles = GetMachine<BattleEntityView>().mEntity.CurrentAction.ProjectileViewList;
        foreach (var projectile in projectiles)
        {
            if (!projectile.mDone)
            {
                return;
            }
        }
        foreach (var projectile in projectiles)
        {
            Singleton<ResourcesManager>.Instance.ReleaseInstance(projectile.gameObject);
        }
        projectiles.Clear();
        machine.ChangeState<BattleEntityStateAction>();
    }
}
