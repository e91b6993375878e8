/*
 * Shows one escort agency, chosen by the building ID in args[0]: the two order lists and the
 * manpower and money summary are built on Show. Three EscortAgency events keep them current while
 * the panel is open, each ignored unless its building ID matches. Show adds the listeners and Hide
 * removes them, so the two must stay paired. Dispatching opens the character picker, whose
 * callback schedules each picked character on the order and rebuilds both lists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The escort agency: its manpower and earnings, the day's orders (each dispatched to a member
/// picked on the character screen), the orders under way, and buying manpower.
/// </summary>
public class PanelEscortAgency : PanelBase
{
    /// <summary>
    /// Tab labels and the matching root transform names, paired by index for PanelBuildingRoot.
    /// </summary>
    private string[] ContentRootNames = { "介绍", "镖局" };
    private string[] ContentRootTransNames = { "SummaryRoot", "MainRoot" };

    private int mBuildingID;
    /// <summary>
    /// Fetched once on Show; the lists are drawn from this object, so model changes appear only
    /// after a rebuild or an event.
    /// </summary>
    private EscortAgencyData mEscortAgencyData;
    private ItemList mOrderList;
    private ItemList mStartedOrderList;
    // Rows of the orders under way by order ID, so an arrival removes its own row.
    private Dictionary<int, Transform> mStartedOrderItemMap = new Dictionary<int, Transform>();

    public override void Init(params object[] args)
    {
        mOrderList = mContainer["OrderList"].ItemList;
        mOrderList.Init();
        mStartedOrderList = mContainer["StartedOrderList"].ItemList;
        mStartedOrderList.Init();
        mContainer["PurchaseManPowerBtn"].SetButtonOnClick(OnPurchaseManPowerBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mBuildingID = (int)args[0];
        mEscortAgencyData = EscortAgencyModel.Instance.GetEscortAgencyData(mBuildingID);
        // Initialised with this panel's tabs on every Show and torn down in Hide.
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().Init(this, mBuildingID, ContentRootNames, ContentRootTransNames);
        UpdateOrderList(mBuildingID);
        UpdateStartedOrderList();
        EventDispatcher.AddListener<int>("EscortAgency.UpdateSelectableOrderList", UpdateOrderList);
        EventDispatcher.AddListener<int, int>("EscortAgency.UpdateSpentTime", OnUpdateSpentTime);
        EventDispatcher.AddListener<int, int>("EscortAgency.RemoveStartedOrderItem", OnRemoveStartedOrderItem);
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener<int>("EscortAgency.UpdateSelectableOrderList", UpdateOrderList);
        EventDispatcher.RemoveListener<int, int>("EscortAgency.UpdateSpentTime", OnUpdateSpentTime);
        EventDispatcher.RemoveListener<int, int>("EscortAgency.RemoveStartedOrderItem", OnRemoveStartedOrderItem);
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().UnInit();
        mEscortAgencyData = null;
    }

    private void UpdateInfo()
    {
        // Free, owned and max manpower, e.g. 3/8/10.
        mContainer["ManPowerText"].TextMeshProUGUI.text = $"{mEscortAgencyData.FreeManPower}/{mEscortAgencyData.OwnedManPower}/{mEscortAgencyData.MaxManPower}";
        mContainer["TotalMoneyText"].TextMeshProUGUI.text = ItemModel.Instance.GetMoneyText(mEscortAgencyData.TotalMoney);
    }

    private void UpdateOrderList(int buildingID)
    {
        // This is also the listener for the selectable-orders event, so updates for other agencies
        // stop here.
        if (buildingID != mBuildingID)
        {
            return;
        }
        mOrderList.Clear(true);
        foreach (var pair in mEscortAgencyData.SelectableOrderMap)
        {
            int orderID = pair.Key;
            TransformContainer container = mContainer[mOrderList.InstantiateItem()];
            SetOrderItem(container, pair.Value);
            container["ManPower"].TextMeshProUGUI.text = pair.Value.ManPower.ToString();
            container["DispatchBtn"].SetButtonOnClick(() => OnDispatchBtn(orderID));
        }
        UpdateInfo();
    }

    private void UpdateStartedOrderList()
    {
        mStartedOrderList.Clear(true);
        // Cleared with the rows so every ID points to a live row.
        mStartedOrderItemMap.Clear();
        foreach (var pair in mEscortAgencyData.StartedOrderMap)
        {
            TransformContainer container = mContainer[mStartedOrderList.InstantiateItem()];
            // Stored before UpdateSpentTime, which looks the row up by this order ID.
            mStartedOrderItemMap[pair.Key] = container.transform;
            SetOrderItem(container, pair.Value);
            container["Name"].TextMeshProUGUI.text = CharacterModel.Instance.GetChrByID(pair.Value.ChrID).GetName();
            UpdateSpentTime(pair.Key);
        }
    }

    private void SetOrderItem(TransformContainer container, OrderData orderData)
    {
        container["Level"].TextMeshProUGUI.text = orderData.Level.ToString();
        container["Location"].TextMeshProUGUI.text = MapModel.Instance.GetMapInfo(orderData.LocationID).GetName();
        container["Value"].TextMeshProUGUI.text = ItemModel.Instance.GetMoneyText(orderData.Value);
    }

    private void OnUpdateSpentTime(int buildingID, int orderID)
    {
        if (buildingID == mBuildingID)
        {
            UpdateSpentTime(orderID);
        }
    }

    /// <summary>
    /// The days on the road, to one decimal, as the model counts them (1440 game minutes a day).
    /// </summary>
    private void UpdateSpentTime(int orderID)
    {
        OrderData orderData = mEscortAgencyData.StartedOrderMap[orderID];
        // Example: CurrentDistance 2880 at Speed 1 gives 2880 / 1 / 1440, shown as 2.0.
        mContainer[mStartedOrderItemMap[orderID]]["Days"].TextMeshProUGUI.text = (orderData.CurrentDistance / orderData.Speed / 1440).ToString("0.0");
    }

    /// <summary>
    /// Sent before the model drops the order from its map, so only the row goes here.
    /// </summary>
    private void OnRemoveStartedOrderItem(int buildingID, int orderID)
    {
        // TryGetValue turns a repeated or unknown order ID into a no-op.
        if (buildingID == mBuildingID && mStartedOrderItemMap.TryGetValue(orderID, out var item))
        {
            mStartedOrderList.RemoveItem(item);
            mStartedOrderItemMap.Remove(orderID);
            UpdateInfo();
        }
    }

    private void OnDispatchBtn(int orderID)
    {
        // Runs when the picker returns: each chosen ID is scheduled on the same order, then both
        // lists are rebuilt from the model.
        System.Action<List<int>> callback = chrIDList =>
        {
            foreach (int chrID in chrIDList)
            {
                EscortAgencyModel.Instance.AddChrSchedule(mBuildingID, orderID, chrID);
            }
            UpdateOrderList(mBuildingID);
            UpdateStartedOrderList();
        };
        // No flag text appears beside any character.
        System.Func<int, string> flagText = chrID => string.Empty;
        // The picker gets the callback, the empty flag text and an ascending ordering by character
        // ID.
        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, 1, callback, flagText, (System.Comparison<int>)((a, b) => a.CompareTo(b)), true);
    }

    private void OnPurchaseManPowerBtn()
    {
        // The model receives the agency data itself; only the summary line is redrawn afterwards.
        EscortAgencyModel.Instance.PurchaseManPower(mEscortAgencyData);
        UpdateInfo();
    }
}
