using System.Collections.Generic;

public class ShopGameData
{
    /// <summary>
    /// Shops keyed by the map entity info ID.
    /// </summary>
    public Dictionary<string, ShopInfo> ShopInfoMap;
    /// <summary>
    /// Templates indexed by ShopType.
    /// </summary>
    public List<ShopTemplate> ShopTemplateList;
}
