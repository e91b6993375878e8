/// <summary>
/// The two sides of a battle; the value is the BattleEntity's Team.
/// </summary>
public enum TeamType
{
	My = 0,
	Enemy = 1,
}
