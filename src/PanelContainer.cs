/// <summary>
/// What the interacting entity holds (a chest's contents): a click takes the stack into the
/// backpack, as far as the backpack's load allows, or the money into the purse.
/// </summary>
public class PanelContainer : PanelBase
{
    private ItemList mItemList;
    /// <summary>
    /// Set from MapModel.InteractingEntity on Show and cleared on Hide; ShowItems and TakeOut read
    /// it between those calls.
    /// </summary>
    private MapEntityData mEntity;

    public override void Init(params object[] args)
    {
        mItemList = mContainer["ItemList"].ItemList;
        mItemList.Init();
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mEntity = MapModel.Instance.InteractingEntity;
        ShowItems();
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        mEntity = null;
    }

    private void ShowItems()
    {
        mItemList.Clear();
        // Each entry is an item data ID; the row label uses that stack's amount.
        foreach (var itemID in mEntity.GetBackpackList())
        {
            var itemData = ItemModel.Instance.GetItemDataByID(itemID);
            var item = mContainer[mItemList.InstantiateItem()];
            item["Name"].TextMeshProUGUI.text = ItemModel.Instance.GetItemNameWithUnitByDataID(itemID, itemData.Amount);
            // The click captures the ItemData read when the list was built.
            item.SetButtonOnClick(() => TakeOut(itemData));
        }
    }

    private void TakeOut(ItemData itemData)
    {
        // Money never enters the backpack: its amount goes to the purse and the item record is
        // removed.
        if (itemData.InfoID == ItemModel.Instance.mGameData.MoneyID)
        {
            ItemModel.Instance.AddMoney(itemData.Amount);
            ItemModel.Instance.RemoveItem(itemData.ID);
        }
        else if (!ItemModel.Instance.TryAddBackpackItem(itemData, itemData.Amount, true))
        {
            EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.SystemNotifyColor,
                Singleton<LocalizationManager>.Instance.GetText(ConstText.CannotCarryMore));
            // When the backpack refuses, the item stays in the container and the list is not
            // rebuilt.
            return;
        }
        // Reached after either kind of take, so the entity's list drops the ID and the rows are
        // rebuilt from what remains.
        mEntity.GetBackpackList().Remove(itemData.ID);
        ShowItems();
    }

    public void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.Container);
    }
}
