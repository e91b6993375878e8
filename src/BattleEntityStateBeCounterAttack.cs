/*
 * Returns an entity whose counter-attack was interrupted to the idle animation of its attack
 * skill. Once BeCounterAttack is false, it routes the entity onward: to Forward when the next move
 * needs a different cast position, to Chase when it does not, and to Leave when there is no next
 * move.
 */
using ByTheTale.StateMachine;
using UnityEngine;

//------------------------------
// 反击状态被打断
//------------------------------
public class BattleEntityStateBeCounterAttack : State
{
    BattleEntityView mEntityView;
    BattleEntity mEntity;

    public override void Enter()
    {
        base.Enter();

        mEntityView = GetMachine<BattleEntityView>();
        mEntity = mEntityView.mEntity;

        var atkSkill = mEntity.mChr.GetAtkMartialSkill();
        MartialSkillInfo atkSkillInfo = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(atkSkill.ID);
        AvatarAnimInfo animInfo = atkSkillInfo.GetAnimInfo(atkSkillInfo.GetAnimID(AvatarAnimType.Idle));
        mEntityView.PlayAnim(animInfo);

        // While BeCounterAttack is true, the entity just holds the idle pose, because Execute
        // never changes state.
        if (mEntity.BeCounterAttack == false)
        {
            if (mEntity.HasNextMove)
            {
                int castPosition = mEntity.CurrentAction.AtkMovesInfo.GetProperty(MartialMovesProperty.CastPosition);
                // The new cast position is written to the action before switching to Forward, and
                // the return keeps the Chase switch below from also running.
                if (mEntity.CurrentAction.CastPosition != castPosition)
                {
                    mEntity.CurrentAction.CastPosition = castPosition;
                    machine.ChangeState<BattleEntityStateForward>();
                    return;
                }

                machine.ChangeState<BattleEntityStateChase>();
            }
            else
            {
                machine.ChangeState<BattleEntityStateLeave>();
            }
        }
    }

    public override void Execute()
    {
        base.Execute();
    }
}
