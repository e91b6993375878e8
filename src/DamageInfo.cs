/// <summary>
/// A threshold with its description ID; GetDamageTypeDesc picks the first Value above the ratio.
/// </summary>
public class DamageInfo
{
	public double Value;
	public int    DescID;
}
