using ByTheTale.StateMachine;

/// <summary>
/// The acting fighter is choosing its command; its view moves the battle on to Attack.
/// </summary>
public class BattleStateCommand : State
{
}
