using System.Collections.Generic;

/// <summary>
/// One escort agency building: its manpower, earnings and orders (offered and under way).
/// </summary>
public class EscortAgencyData
{
	public int ID;
	public int MaxManPower;
	public int OwnedManPower;
	public int FreeManPower;
	public int TotalMoney;
	public int ElapsedDays;
	public int NextOrderID;
	public Dictionary<int, OrderData> SelectableOrderMap;
	public Dictionary<int, OrderData> StartedOrderMap;
}
