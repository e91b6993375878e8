/*
 * Board record holding an ID, a list of bounty ints and the next bounty time.
 */
using System.Collections.Generic;

public class BountyBoardData
{
	public string       ID;
	public List<int> mBountyDataList;
	public int       NextBountyTime;
}
