/*
 * Holds the player's item save state: int-keyed lists of item IDs for inventory and backpack, the
 * next item ID, a building ID and money.
 */
using Config.ItemAsset;
using System.Collections.Generic;
using UnityEngine;


public class ItemUserData
{
    public Dictionary<int, List<int>> InventoryDict;
    public Dictionary<int, List<int>> BackpackDict;
    public int NextItemID;

    public int InventoryBuildingID;

    private int money;
    public int Money
    {
        get
        {
            // Both accessors clamp to 0..1,000,000; every set broadcasts an update, even for
            // unchanged amounts.
            money = Mathf.Clamp(money, 0, 1000000);
            return money;
        }
        set
        {
            money = Mathf.Clamp(value, 0, 1000000);
            EventDispatcher.Broadcast("Main.UpdateResource", 1);
        }
    }
}
public class ItemDataListUserData
{
    public Dictionary<int, ItemData> ItemDataMap;
}
