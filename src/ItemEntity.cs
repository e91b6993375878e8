/// <summary>
/// A stack of items lying on the map.
/// </summary>
public class ItemEntity : MapEntityData
{
    public int InitialCount;

    public ItemEntity()
    {
    }

    public ItemEntity(string id, string infoID, int targetID, int count) : base(id, infoID, targetID, MapEntityType.Item)
    {
        InitialCount = count;
    }

    public override object GetTarget()
    {
        return ItemModel.Instance.GetItemDataByID(TargetID);
    }

    public override string GetName()
    {
        return GetTarget<ItemData>().GetName();
    }

    public override string GetFullName()
    {
        return ItemModel.Instance.GetItemNameWithUnitByDataID(TargetID, GetTarget<ItemData>().Amount);
    }

    /// <summary>
    /// The picked amount goes to the backpack; the entity goes once nothing is left.
    /// </summary>
    public override void PickedUp(int amount)
    {
        var itemData = GetTarget<ItemData>();
        bool pickAll = amount >= itemData.Amount;
        if (!ItemModel.Instance.TryAddBackpackItem(itemData, amount, true))
            return;
        if (pickAll)
            MapEntityModel.Instance.AddToDestructionList(ID);
        EventDispatcher.Broadcast(EventString.Map_RefreshEntityItem, ID);
    }
}
