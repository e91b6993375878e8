/// <summary>
/// Something that may befall an order on the road: it changes distance, cargo value or manpower
/// by ratio and amount.
/// </summary>
public class EscortEvent
{
	public int Weight;
	public EscortEventEffectType EffectType;
	public float EffectRatio;
	public int EffectAmount;
	public int TriggeredDescID;
}
