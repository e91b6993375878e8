/// <summary>
/// A weighted map region that a random quest may pick.
/// </summary>
public class MapRegion
{
    public string MapID;
    public string RegionID;
    public int Weight;
}
