using System.Collections.Generic;

public class ShopUserData
{
    /// <summary>
    /// Shop stock and money keyed by the map entity info ID.
    /// </summary>
    public Dictionary<string, ShopData> ShopDataMap;
}
