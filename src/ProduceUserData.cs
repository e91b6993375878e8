/*
 * Saved production state: one ProduceData per building ID, filled by ProduceModel.AddBuilding.
 */
using System.Collections.Generic;

public class ProduceUserData
{
	public Dictionary<int, ProduceData> ProduceDataMap;
}
