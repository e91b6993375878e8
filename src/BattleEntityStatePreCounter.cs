using ByTheTale.StateMachine;

/// <summary>
/// The defender answers with a counter attack: a normal move of its attack skill against the
/// fighter that is being countered, who waits in BeCounterAttack until it is done.
/// </summary>
public class BattleEntityStatePreCounter : State
{
    public override void Enter()
    {
        base.Enter();
        BattleEntity entity = GetMachine<BattleEntityView>().mEntity;
        BattleEntity target = null;
        foreach (var item in BattleManager.Instance.GetAllEntitiesMap().Values)
        {
            if (item.BeCounterAttack)
            {
                target = item;
            }
        }
        // A defend-only action may still be set from this attack; the counter gets a fresh one.
        entity.SetCurrentAction(null, false);
        BattleAction action = BattleManager.Instance.GetBattleAction();
        action.ActionType = BattleActionType.CounterAttack;
        action.TargetType = BattleActionTargetType.OneEnemy;
        action.AtkMartialData = entity.mChr.GetAtkMartialSkill();
        action.AtkMartialInfo = MartialSkillModel.Instance.GetSkillInfoByID(action.AtkMartialData.ID);
        action.AtkMovesInfo = action.AtkMartialData.GetRandomNormalMove(action.AtkMartialInfo.TypeList.Find(t => t >= (int)MartialSkillType.Fist));
        action.CastPosition = action.AtkMovesInfo.GetProperty(MartialMovesProperty.CastPosition);
        action.Targets.Add(target);
        entity.HasNextMove = false;
        entity.SetCurrentAction(action);
        if (action.CastPosition == 1)
        {
            machine.ChangeState<BattleEntityStatePreAct>();
        }
        else
        {
            machine.ChangeState<BattleEntityStateForward>();
        }
    }
}
