/// <summary>
/// Trading with the interacting trader: a click on one of the shop's goods buys one of it at its
/// value into the backpack; where the shop purchases the player's items, a click on a backpack item
/// sells one of it to the shop, within the shop's money.
/// </summary>
public class PanelTrade : PanelBase
{
    private ItemList mGoodsList;
    private ItemList mBackpackList;
    /// <summary>
    /// Both fields are set in Show, from MapModel's interacting entity and the shop data of its
    /// InfoID, and nulled in Hide.
    /// </summary>
    private MapEntityData mEntity;
    private ShopData mShopData;

    public override void Init(params object[] args)
    {
        mGoodsList = mContainer["GoodsList"].ItemList;
        mGoodsList.Init();
        mBackpackList = mContainer["BackpackList"].ItemList;
        mBackpackList.Init();
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mEntity = MapModel.Instance.InteractingEntity;
        mShopData = ShopModel.Instance.GetShopData(mEntity.InfoID);
        // The backpack list is visible only when the shop info allows buying the player's items.
        // ShowItems fills it either way.
        mContainer["BackpackList"].SetActive(ShopModel.Instance.GetShopInfo(mEntity.InfoID).PurchasePlayerItem);
        ShowItems();
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        mEntity = null;
        mShopData = null;
    }

    private void ShowItems()
    {
        // ShowItems rebuilds both money texts and both lists. Every successful buy or sell calls
        // it, so rows never show stale amounts.
        mContainer["MoneyText"].TextMeshProUGUI.text = ItemModel.Instance.GetMoney().ToString();
        mContainer["ShopMoneyText"].TextMeshProUGUI.text = mShopData.CurrentMoney.ToString();
        mGoodsList.Clear();
        foreach (var itemID in mShopData.GoodsList)
        {
            AddItem(mGoodsList, itemID, true);
        }
        mBackpackList.Clear();
        foreach (var pair in ItemModel.Instance.mUserData.BackpackDict)
        {
            foreach (var itemID in pair.Value)
            {
                AddItem(mBackpackList, itemID, false);
            }
        }
    }

    /// <summary>
    /// isGoods decides whether a click buys or sells. The click acts on the item data looked up
    /// when the row was drawn.
    /// </summary>
    private void AddItem(ItemList list, int itemID, bool isGoods)
    {
        var itemData = ItemModel.Instance.GetItemDataByID(itemID);
        var item = mContainer[list.InstantiateItem()];
        item["Name"].TextMeshProUGUI.text = ItemModel.Instance.GetItemNameWithUnitByDataID(itemID, itemData.Amount);
        item["Price"].TextMeshProUGUI.text = GetPrice(itemData).ToString();
        item.SetButtonOnClick(() =>
        {
            if (isGoods)
            {
                Buy(itemData);
            }
            else
            {
                Sell(itemData);
            }
        });
    }

    private static int GetPrice(ItemData itemData)
    {
        // The practical value is truncated toward zero, so 12.9 prices at 12.
        return (int)itemData.GetPracticalValue();
    }

    private void Buy(ItemData itemData)
    {
        int price = GetPrice(itemData);
        if (ItemModel.Instance.GetMoney() < price)
        {
            AddMessage(Singleton<LocalizationManager>.Instance.Format(ConstText.TradeNotEnoughMoney, ItemModel.Instance.GetMoneyName()));
            return;
        }
        // The last one of a stack leaves the goods with it.
        bool last = itemData.Amount == 1;
        // A refused add leaves the goods list and both balances untouched. Money moves only after
        // one unit is in the backpack.
        if (!ItemModel.Instance.TryAddBackpackItem(itemData, 1, true))
        {
            AddMessage(Singleton<LocalizationManager>.Instance.GetText(ConstText.CannotCarryMore));
            return;
        }
        if (last)
        {
            mShopData.GoodsList.Remove(itemData.ID);
        }
        // The player pays the price, and the shop's money grows by the same amount.
        ItemModel.Instance.AddMoney(-price);
        mShopData.CurrentMoney += price;
        ShowItems();
    }

    private void Sell(ItemData itemData)
    {
        int price = GetPrice(itemData);
        // The sale is refused unless the shop can pay the full price.
        if (mShopData.CurrentMoney < price)
        {
            AddMessage(Singleton<LocalizationManager>.Instance.Format(ConstText.ShopNotEnoughMoney, mEntity.GetName()));
            return;
        }
        int type = ItemModel.Instance.GetItemInfoByID(itemData.InfoID).Type;
        // One unit moves from the backpack list for the item's type into the shop's goods list.
        // The same type goes with the backpack-changed event.
        ItemModel.Instance.MoveItem(itemData, 1, ItemModel.Instance.mUserData.BackpackDict[type], mShopData.GoodsList);
        EventDispatcher.Broadcast("Inventory.OnBackpackChanged", type);
        ItemModel.Instance.AddMoney(price);
        mShopData.CurrentMoney -= price;
        ShowItems();
    }

    private static void AddMessage(string text)
    {
        // Trade messages go to the map's message log in the system notice color.
        EventDispatcher.Broadcast(EventString.Map_AddMessage, EventString.SystemNotifyColor, text);
    }

    public void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.Trade);
    }
}
