/// <summary>
/// Record of one bounty: its level, info ID, target character and entity, its location, start and
/// end times, and a tracing flag.
/// </summary>
public class BountyData
{
	public int   ID;
	public int    Level;
	public string InfoID;
	public int    TargetChrID;
	public string TargetEntityID;
	public string TargetName;
	public string MapID;
	public string RegionID;
	public int    StartTime;
	public int    EndTime;
	public bool   IsTrace;
	
}
