/*
 * The saved player position and the IDs of dispatched characters.
 */
using System.Collections.Generic;

public class MapUserData
{
    public string LocationID;
    public string RegionID;
    public List<int> DispatchedChrIDList = new List<int>();
}
