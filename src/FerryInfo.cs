/// <summary>
/// A ferry at a region: where it goes, its fare, and whether the party boards a ship on the way.
/// </summary>
public class FerryInfo
{
    public string LocationID;
    public string RegionID;
    public int Cost;
    public bool MoveToBoat;
}
