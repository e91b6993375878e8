/// <summary>
/// A fighter parries: the parry animation, knocked back, for AnimParryDuration seconds.
/// </summary>
public class BattleEntityStateParry : BattleEntityStateHurt
{
    public override void Enter()
    {
        mEntityView = GetMachine<BattleEntityView>();
        mTime = 0;
        mDuration = mEntityView.AnimParryDuration;
        mEntityView.PlayAnim(AvatarAnimType.Parry);
        Knockback();
    }
}
