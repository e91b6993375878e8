/*
 * Drives a building screen for sending characters to explore. Init builds the work-type toggles
 * once. Show binds the building ID, starts from the user's automatic area, builds the area, food
 * and worker lists, and subscribes to forest events that Hide unsubscribes. The fields mAreaID and
 * mWorkTypeList hold the picks that toggles change and that the dispatch callback reads later.
 * Food buttons call ForestModel and rebuild the food lists at once, while worker rows are rebuilt
 * only by the event listeners.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The forest: the area and the work to send an explorer to, the food packed for the way (taken
/// from the inventory's cooked food), and the explorers out (each can be called back).
/// </summary>
public class PanelForest : PanelBase
{
    private string[] ContentRootNames = { "介绍", "探索" };
    private string[] ContentRootTransNames = { "SummaryRoot", "MainRoot" };

    private int mBuildingID;
    private string mAreaID;
    /// <summary>
    /// The work types the next explorer is sent with. It starts with every key of WorkTypeNameMap,
    /// and the toggles made in Init remove and add entries.
    /// </summary>
    private List<int> mWorkTypeList = new List<int>();
    private ItemList mAreaList;
    private ItemList mWorkTypeItemList;
    private ItemList mFoodList;
    private ItemList mPrepareFoodList;
    private ItemList mWorkerList;

    public override void Init(params object[] args)
    {
        mAreaList = mContainer["AreaList"].ItemList;
        mAreaList.Init();
        mWorkTypeItemList = mContainer["WorkTypeList"].ItemList;
        mWorkTypeItemList.Init();
        mFoodList = mContainer["FoodList"].ItemList;
        mFoodList.Init();
        mPrepareFoodList = mContainer["PrepareFoodList"].ItemList;
        mPrepareFoodList.Init();
        mWorkerList = mContainer["WorkerList"].ItemList;
        mWorkerList.Init();
        mContainer["DispatchBtn"].SetButtonOnClick(OnDispatchBtn);

        // Every kind of work is picked at first.
        foreach (var pair in ForestModel.Instance.mGameData.WorkTypeNameMap)
        {
            // Each toggle's handler captures its own workType, so clicking one row changes only
            // that type.
            int workType = pair.Key;
            mWorkTypeList.Add(workType);
            TransformContainer container = mContainer[mWorkTypeItemList.InstantiateItem()];
            container["Name"].TextMeshProUGUI.text = LocalizationManager.Instance.GetText(pair.Value);
            container.Toggle.isOn = true;
            container.SetToggleOnValueChanged(isOn =>
            {
                // Removing first and adding back only when on keeps each type in the list at most
                // once, however often the toggle fires. Turning a type off and on moves it to the
                // end: for example [1,2,3] becomes [2,3,1].
                mWorkTypeList.Remove(workType);
                if (isOn)
                {
                    mWorkTypeList.Add(workType);
                }
            });
        }
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        // args[0] must be the building ID as a boxed int; any other type throws
        // InvalidCastException.
        mBuildingID = (int)args[0];
        // The area pick restarts from the user's AutoAreaID on every Show, so the pick made on the
        // last visit is dropped.
        mAreaID = ForestModel.Instance.mUserData.AutoAreaID;
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().Init(this, mBuildingID, ContentRootNames, ContentRootTransNames);
        UpdateAreaList();
        UpdateFoodList();
        // -1 is passed because UpdateWorkerList ignores its character ID and rebuilds every row.
        UpdateWorkerList(-1);
        // Each listener added here is removed in Hide with the same delegate. Without that
        // pairing, the hidden panel would keep rebuilding its lists on forest events.
        EventDispatcher.AddListener("Forest.UpdateAreaList", UpdateAreaList);
        EventDispatcher.AddListener<int>("Forest.AddWorkerInfo", UpdateWorkerList);
        EventDispatcher.AddListener<int>("Forest.UpdateWorkerInfo", UpdateWorkerList);
        EventDispatcher.AddListener<int>("Forest.RemoveWorkerInfo", OnRemoveWorkerInfo);
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener("Forest.UpdateAreaList", UpdateAreaList);
        EventDispatcher.RemoveListener<int>("Forest.AddWorkerInfo", UpdateWorkerList);
        EventDispatcher.RemoveListener<int>("Forest.UpdateWorkerInfo", UpdateWorkerList);
        EventDispatcher.RemoveListener<int>("Forest.RemoveWorkerInfo", OnRemoveWorkerInfo);
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().UnInit();
    }

    /// <summary>
    /// The unlocked areas; the one picked is where the next explorer goes.
    /// </summary>
    private void UpdateAreaList()
    {
        // Rows are rebuilt from scratch on each call, and only unlocked areas get a row.
        mAreaList.Clear(true);
        foreach (var pair in ForestModel.Instance.GetAllAreaDataMap())
        {
            if (!pair.Value.Unlock)
            {
                continue;
            }
            string areaID = pair.Key;
            TransformContainer container = mContainer[mAreaList.InstantiateItem()];
            container["Name"].TextMeshProUGUI.text = ForestModel.Instance.GetForestAreaInfo(areaID).GetName();
            // Only the row whose ID equals mAreaID starts on. If that area is locked or unknown,
            // no row is on, but mAreaID still holds it.
            container.Toggle.isOn = areaID == mAreaID;
            container.SetToggleOnValueChanged(isOn =>
            {
                // Turning a row off leaves mAreaID unchanged; only turning a row on changes the
                // pick.
                if (isOn)
                {
                    mAreaID = areaID;
                }
            });
        }
    }

    /// <summary>
    /// The cooked food in the inventory, and the food packed for the next explorer.
    /// </summary>
    private void UpdateFoodList()
    {
        mFoodList.Clear(true);
        // Each cooked-food ID from the inventory is looked up for its current name and amount.
        foreach (int itemID in ItemModel.Instance.mUserData.InventoryDict[(int)ItemType.CookedFood])
        {
            ItemData itemData = ItemModel.Instance.GetItemDataByID(itemID);
            TransformContainer container = mContainer[mFoodList.InstantiateItem()];
            container["Name"].TextMeshProUGUI.text = itemData.GetName();
            container["Amount"].TextMeshProUGUI.text = itemData.Amount.ToString();
            container["AddBtn"].SetButtonOnClick(() =>
            {
                // Each click moves one unit from the inventory to the packed food, then rebuilds
                // both lists so rows and amounts follow the model.
                ForestModel.Instance.FoodInventoryToPrepare(itemData, 1);
                UpdateFoodList();
            });
        }

        mPrepareFoodList.Clear(true);
        foreach (int itemID in ForestModel.Instance.mUserData.mPrepareFoodList)
        {
            ItemData itemData = ItemModel.Instance.GetItemDataByID(itemID);
            TransformContainer container = mContainer[mPrepareFoodList.InstantiateItem()];
            container["Name"].TextMeshProUGUI.text = itemData.GetName();
            container["Amount"].TextMeshProUGUI.text = itemData.Amount.ToString();
            container["RemoveBtn"].SetButtonOnClick(() =>
            {
                // Unlike the add button, removal sends the whole packed amount of that item back
                // at once.
                ForestModel.Instance.FoodPrepareToInventory(itemData, itemData.Amount);
                UpdateFoodList();
            });
        }
    }

    /// <summary>
    /// The chrID parameter only matches the int events it listens to; every row is rebuilt whatever
    /// the ID.
    /// </summary>
    private void UpdateWorkerList(int chrID)
    {
        mWorkerList.Clear(true);
        foreach (var pair in ForestModel.Instance.GetAllWorkDataMap())
        {
            int workerID = pair.Key;
            ForestWorkData workData = pair.Value;
            TransformContainer container = mContainer[mWorkerList.InstantiateItem()];
            container["Name"].TextMeshProUGUI.text = CharacterModel.Instance.GetChrByID(workerID).GetName();
            container["Area"].TextMeshProUGUI.text = ForestModel.Instance.GetForestAreaInfo(workData.AreaID).GetName();
            container["Status"].TextMeshProUGUI.text = ForestModel.Instance.GetDispatchName(mBuildingID, workerID);
            // Food and Backpack show how many entries the lists hold, not summed item amounts.
            container["Food"].TextMeshProUGUI.text = workData.FoodList.Count.ToString();
            container["Backpack"].TextMeshProUGUI.text = workData.Backpack.Count.ToString();
            // Calling back does not rebuild the rows here; the worker list changes only when one
            // of the forest events reaches this panel.
            container["BackBtn"].SetButtonOnClick(() => ForestModel.Instance.UnScheduleChr(workerID));
        }
    }

    /// <summary>
    /// A returning explorer puts the goods and the food left into the inventory.
    /// </summary>
    private void OnRemoveWorkerInfo(int chrID)
    {
        // Worker rows are rebuilt first, then both food lists from the inventory and the packed
        // list.
        UpdateWorkerList(chrID);
        UpdateFoodList();
    }

    /// <summary>
    /// One explorer at a time: all the packed food goes with the one sent.
    /// </summary>
    private void OnDispatchBtn()
    {
        // With every work type toggled off, no character picker opens and a system record says
        // dispatch cannot happen.
        if (mWorkTypeList.Count == 0)
        {
            RecordModel.Instance.AddRecord(RecordType.System, LocalizationManager.Instance.GetText(ConstText.CannotDispatch));
            return;
        }
        // Returns empty text for a character who may explore and the localized ban text for one
        // who may not. The picker asks for this per character ID.
        System.Func<int, string> flagText = chrID =>
            CharacterModel.Instance.GetChrByID(chrID).CanWork((int)DispatchType.Explore) ? string.Empty : LocalizationManager.Instance.GetText(ConstText.BanWork);
        System.Action<List<int>> callback = chrIDList =>
        {
            // mAreaID and mWorkTypeList are read when this callback runs, not when the button was
            // pressed.
            foreach (int chrID in chrIDList)
            {
                ForestModel.Instance.ScheduleChr(mBuildingID, chrID, mAreaID, mWorkTypeList);
            }
            // The food lists are rebuilt after scheduling so the packed list shown follows the
            // model.
            UpdateFoodList();
        };
        // The picker gets 1 here where the hall and workshop pass int.MaxValue, and it sorts
        // characters by ascending ID.
        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, 1, callback, flagText, (System.Comparison<int>)((a, b) => a.CompareTo(b)), true);
    }
}
