/// <summary>
/// Empty per-save battle record that BattleModel loads, creates when missing and saves by slot.
/// </summary>
public class BattleUserData
{
	
}
