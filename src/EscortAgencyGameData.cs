using System.Collections.Generic;

/// <summary>
/// Escort agency settings: order levels and their odds by agency level, destinations and their
/// distances, road events, manpower and pay.
/// </summary>
public class EscortAgencyGameData
{
	public int ID;
	public int BaseManPower;
	public int BaseManPowerPrice;
	public int LostPrestige;
	public int RefreshOrderDays;
	public int RefreshOrderCount;
	public int UnitDistanceCost;
	public Dictionary<string, int> DistanceMap;
	public OrderInfo[] OrderInfoTable;
	public float[][] OrderLevelProbability;
	public EscortEvent[] EventTable;
}
