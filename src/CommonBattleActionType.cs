/// <summary>
/// Six common battle actions numbered 0 to 5, with Count equal to 6.
/// </summary>
public enum CommonBattleActionType
{
    Recover = 0,

    Rest,

    ChangeWeapon,

    ChangeMartial,

    Surrender,

    Escape,

    Count
}
