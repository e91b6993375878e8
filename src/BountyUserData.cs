/*
 * Saved bounty state: bounties keyed by int ID, the NextBountyID counter, the next bounty time and
 * a contribution value.
 */
using System.Collections.Generic;

public class BountyUserData
{
	public Dictionary<int, BountyData> BountyDataMap;
	public int                              NextBountyID;
	public int NextBountyTime;
	public int    Contribution;
}
