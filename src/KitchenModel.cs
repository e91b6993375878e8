using System.Collections.Generic;

/// <summary>
/// The kitchen's store of cooked food in the inventory.
/// </summary>
public class KitchenModel : ModelBase<KitchenModel>
{
    /// <summary>
    /// A stack of cooked food from the inventory, the most valuable with best, else the least; null
    /// when there is none.
    /// </summary>
    public ItemData SelectFood(bool best)
    {
        ItemData food = null;
        foreach (int itemID in ItemModel.Instance.mUserData.InventoryDict[(int)ItemType.CookedFood])
        {
            ItemData itemData = ItemModel.Instance.GetItemDataByID(itemID);
            if (food == null || (itemData.GetProperty("Value") > food.GetProperty("Value")) == best)
            {
                food = itemData;
            }
        }
        return food;
    }
}
