/*
 * A panel where the player chooses how many units of an alliance's demanded item to give it. Show
 * takes two pooled dictionaries, one for the units still available and one for the amounts chosen,
 * and builds a single row. The increase and decrease buttons move units between the two maps and
 * keep the displayed counts in step. Confirming works out the relationship gain, which may be
 * replaced by 1 behind a prompt, then consumes the chosen items, raises the relation and runs the
 * callback. Hide returns both dictionaries to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class PanelAllianceGiftGiving : PanelBase
{
    private ItemList mItemList;
    private AllianceData mAllianceData;
    private Dictionary<string, int> mInventoryMap;
    private Dictionary<string, int> mSelectedItemMap;
    private Action mCallback;

    public override void Init(params object[] args)
    {
        mItemList = mContainer["ItemList"].ItemList;
        mItemList.Init(null);
        mContainer["ConfirmBtn"].SetButtonOnClick(OnConfirmBtn);
        mContainer["CancelBtn"].SetButtonOnClick(OnCancelBtn);
        // The listener is added in Init and removed only in UnInit, so it stays registered while
        // the panel is hidden. UpdateItemList checks for a null selection map to ignore events
        // during that time.
        EventDispatcher.AddListener<int>("Alliance.UpdateDemand", UpdateItemList);
    }

    public override void Show(params object[] args)
    {
        mInventoryMap = DictionaryPool<string, int>.Get();
        mSelectedItemMap = DictionaryPool<string, int>.Get();
        // args[0] must be the AllianceData and args[1] the Action run after a confirmed gift; if
        // the types differ, the as casts leave these fields null.
        mAllianceData = args[0] as AllianceData;
        mCallback = args[1] as Action;
        ShowItemList();
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        DictionaryPool<string, int>.Recycle(mInventoryMap);
        DictionaryPool<string, int>.Recycle(mSelectedItemMap);
        // Setting the maps to null marks the panel as hidden for the check in UpdateItemList.
        mInventoryMap = null;
        mSelectedItemMap = null;
    }

    public override void UnInit()
    {
        EventDispatcher.RemoveListener<int>("Alliance.UpdateDemand", UpdateItemList);
    }

    private void ShowItemList()
    {
        mItemList.Clear(true);
        // Only one row is built, for the alliance's single demanded item.
        ShowItem(mAllianceData.DemandItemInfoID);
    }

    private void ShowItem(string itemInfoID)
    {
        var itemInfo = ItemModel.Instance.GetItemInfoByID(itemInfoID);
        var ui = mContainer[mItemList.InstantiateItem()];
        ui["Name"].Text.text = itemInfo.GetName();
        ui["Amount"]["Text"].Text.text = "0";
        var inventoryAmount = ItemModel.Instance.GetInventoryItemAmount(itemInfoID);
        // This map tracks the units still free to give, not the real stock, and its count falls as
        // units are chosen.
        mInventoryMap[itemInfoID] = inventoryAmount;
        // The inventory cell shows the exact count up to 99 and shows 99+ from 100 upwards.
        if (inventoryAmount > 99)
        {
            ui["Inventory"].Text.text = "99+";
        }
        else
        {
            ui["Inventory"].Text.text = inventoryAmount.ToString();
        }
        ui["IncreaseBtn"].SetButtonOnClick(() =>
        {
            OnIncreaseBtn(ui, itemInfoID);
        });
        ui["DecreaseBtn"].SetButtonOnClick(() =>
        {
            OnDecreaseBtn(ui, itemInfoID);
        });
    }

    private void UpdateItemList(int allianceID)
    {
        if (mSelectedItemMap != null && allianceID == mAllianceData.ID)
        {
            mItemList.Clear(true);
            // Both maps are emptied so that any choice made for the old demand is discarded before
            // the new row is built.
            mSelectedItemMap.Clear();
            mInventoryMap.Clear();
            ShowItemList();
            var promptDesc = Singleton<LocalizationManager>.Instance.GetText(ConstText.AllianceDemandChanged);
            EventDispatcher.Broadcast<string, string, Action, bool>("Prompt.ShowPrompt", null, promptDesc, null, false);
        }
    }

    private void OnIncreaseBtn(TransformContainer container, string itemInfoID)
    {
        var inventory = mInventoryMap[itemInfoID];
        // A unit can be chosen only while available units remain. With a stock of 2, two clicks
        // leave Amount at 2 and Inventory at 0, and a third click does nothing.
        if (inventory > 0)
        {
            // TryGetValue leaves amount at 0 for an item not chosen yet, so the first click stores
            // 1.
            mSelectedItemMap.TryGetValue(itemInfoID, out var amount);
            mSelectedItemMap[itemInfoID] = ++amount;
            container["Amount"]["Text"].Text.text = amount.ToString();
            mInventoryMap[itemInfoID] = --inventory;
            if (inventory > 99)
            {
                container["Inventory"].Text.text = "99+";
            }
            else
            {
                container["Inventory"].Text.text = inventory.ToString();
            }
        }
    }

    private void OnDecreaseBtn(TransformContainer container, string itemInfoID)
    {
        mSelectedItemMap.TryGetValue(itemInfoID, out var amount);
        // Nothing happens when nothing is chosen, so the available count never rises above the
        // stock read in ShowItem.
        if (amount > 0)
        {
            mSelectedItemMap[itemInfoID] = --amount;
            if (mSelectedItemMap[itemInfoID] == 0)
            {
                // Removing entries that reach zero keeps Count equal to the number of items
                // actually chosen, which OnConfirmBtn uses to ignore an empty gift.
                mSelectedItemMap.Remove(itemInfoID);
            }
            container["Amount"]["Text"].Text.text = amount.ToString();
            var inventory = mInventoryMap[itemInfoID];
            mInventoryMap[itemInfoID] = ++inventory;
            if (inventory > 99)
            {
                container["Inventory"].Text.text = "99+";
            }
            else
            {
                container["Inventory"].Text.text = inventory.ToString();
            }
        }
    }

    private void OnConfirmBtn()
    {
        if (mSelectedItemMap.Count > 0)
        {
            // The bonus is computed from the chosen items before the checks below may replace it.
            var increaseValue = AllianceModel.Instance.GetPresentBonus(mSelectedItemMap);
            // 过度赠礼检测
            var allianceInfo = AllianceModel.Instance.GetAllianceInfo(mAllianceData.ID);
            // 道德差异太大时，只能通过降价将关系拉高
            if ((allianceInfo.Moral ^ SchoolModel.Instance.Moral) < 0)
            {
                // In this case the gain becomes 1, and the gift goes ahead only if the player
                // accepts the prompt, whose action calls OnConfirm.
                increaseValue = 1;
                Action action = () => OnConfirm(increaseValue);
                var promptDesc = Singleton<LocalizationManager>.Instance.GetText(ConstText.ConfirmToGiftForMoral);
                EventDispatcher.Broadcast<string, string, Action, bool>("Prompt.ShowPrompt", null, promptDesc, action, true);
            }
            else if (allianceInfo.Prestige > SchoolModel.Instance.GetPrestige() * 5)
            {
                increaseValue = 1;
                Action action = () => OnConfirm(increaseValue);
                var promptDesc = Singleton<LocalizationManager>.Instance.GetText(ConstText.ConfirmToGiftForPrestige);
                EventDispatcher.Broadcast<string, string, Action, bool>("Prompt.ShowPrompt", null, promptDesc, action, true);
            }
            else
            {
                OnConfirm(increaseValue);
            }
        }
    }

    private void OnConfirm(int increaseValue)
    {
        // Items are consumed only here, after confirmation. Until then the two maps only record
        // the selection.
        foreach (var kv in mSelectedItemMap)
        {
            ItemModel.Instance.ConsumeInventoryItemByInfoID(kv.Key, kv.Value);
        }
        var allianceInfo = AllianceModel.Instance.GetAllianceInfo(mAllianceData.ID);
        // The relation rises by either the computed bonus or the limited value of 1, and the
        // callback runs before the panel closes.
        SchoolModel.Instance.ChangeAllianceRelationValue(mAllianceData.ID, increaseValue, ValueAlterMode.Increase, true);
        mCallback();
        UIManager.Instance.Close(this);
    }

    private void OnCancelBtn()
    {
        // Cancelling closes the panel without consuming any items.
        UIManager.Instance.Close(this);
    }
}
