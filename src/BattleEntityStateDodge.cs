/// <summary>
/// A fighter dodges: the dodge animation for AnimDodgeDuration seconds.
/// </summary>
public class BattleEntityStateDodge : BattleEntityStateHurt
{
    public override void Enter()
    {
        mEntityView = GetMachine<BattleEntityView>();
        mTime = 0;
        mDuration = mEntityView.AnimDodgeDuration;
        mEntityView.PlayAnim(AvatarAnimType.Dodge);
    }
}
