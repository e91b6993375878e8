using ByTheTale.StateMachine;

/// <summary>
/// The acting fighter's move plays out; its turn end moves the battle back to Idle.
/// </summary>
public class BattleStateAttack : State
{
}
