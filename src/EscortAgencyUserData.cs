using System.Collections.Generic;

/// <summary>
/// A save's escort agencies, keyed by building ID.
/// </summary>
public class EscortAgencyUserData
{
	public Dictionary<string, EscortAgencyData> EscortAgencyDataMap;
}
