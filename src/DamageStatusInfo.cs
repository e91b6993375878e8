/// <summary>
/// A threshold with its description ID; GetDamageStatusDesc picks the first Value at or below the
/// ratio.
/// </summary>
public class DamageStatusInfo
{
	public int Value;
	public int DescID;
}
