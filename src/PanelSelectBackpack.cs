/*
 * Shows a modal picker where the player chooses either one backpack item or money, plus an amount,
 * and passes the choice to a callback given as Show's first argument. Init wires the item rows,
 * the close and confirm buttons, the amount field and the two mode toggles, and builds the type
 * filter toggles. Show takes a pooled list, raises the hotkey lock and time stop counters, and
 * switches on the item mode and the first filter toggle, which fills the list through
 * UpdateItemList. Hide lowers both counters and returns the list to the pool, so Show and Hide
 * must be paired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelSelectBackpack : PanelBase
{
    public ItemList mItemList;
    public ItemList mTogglesList;
    public InputField mInput;
    public Toggle ItemToggle;
    public Toggle MoneyToggle;
    public CanvasGroup ItemCanvasGroup;

    // Args
    private Action<int, int, bool> mCallback;
    /// <summary>
    /// Flattened item IDs for the current filter, rebuilt by UpdateItemList; InitItem reads it by
    /// row index. Taken from the pool in Show and recycled in Hide.
    /// </summary>
    private List<int> mBackpackItemList;

    // Temp
    private int mCurItemID;
    /// <summary>
    /// Upper bound that OnEndEditAmount clamps the input to; it is set from the selected item's
    /// amount or from the money total.
    /// </summary>
    private int mMaxAmount;
    /// <summary>
    /// -1 means all types; any other value is both an index into ItemTypeInfoList and a key into
    /// BackpackDict.
    /// </summary>
    private int mType;

    public override void Init(params object[] args)
    {
        mItemList.Init(InitItem);
        mTogglesList.Init(null);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
        mContainer["ConfirmBtn"].SetButtonOnClick(OnConfirmBtn);

        mInput.onEndEdit.AddListener(a => OnEndEditAmount());
        ItemToggle.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                ItemCanvasGroup.blocksRaycasts = true;
                ItemCanvasGroup.interactable = true;
                mContainer["ItemName"].Text.text = "?";
            }
        });
        MoneyToggle.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                // Turning off a selected row fires OnSelectItem with false, which writes "?" into
                // ItemName, so the money name must be written after this loop.
                for (int i = 0; i < mItemList.Count; i++)
                {
                    mContainer[mItemList.GetItem(i)].Toggle.isOn = false;
                }

                ItemCanvasGroup.blocksRaycasts = false;
                ItemCanvasGroup.interactable = false;
                mContainer["ItemName"].Text.text = ItemModel.Instance.GetMoneyName();
                // The cap becomes the money total, and the current input is clamped to it straight
                // away.
                mMaxAmount = ItemModel.Instance.GetMoney();
                OnEndEditAmount();
            }
        });

        InitToggles();
    }

    public override void UnInit()
    {

    }

    public override void Show(params object[] args)
    {
        mBackpackItemList = ListPool<int>.Get();
        mCurItemID = -1;
        mMaxAmount = -1;
        // Both counters are incremented here and decremented in Hide, so each Show needs a
        // matching Hide.
        ++GameTempValue.MapMoveHotKeyLock;
        ++TimeModel.Instance.TimeStop;
        mInput.text = "1";
        mCallback = (Action<int, int, bool>)args[0];

        // Setting isOn to the value it already has fires no onValueChanged, so an already-on
        // toggle has its listener invoked directly to reset the panel into item mode.
        if (ItemToggle.isOn)
        {
            ItemToggle.onValueChanged.Invoke(true);
        }
        else
        {
            ItemToggle.isOn = true;
        }

        // The same trick forces the first filter toggle's listener to run, which sets mType and
        // rebuilds the list.
        Toggle firstToggle = mContainer[mTogglesList.GetItem(0)].Toggle;
        if (firstToggle.isOn)
        {
            firstToggle.onValueChanged.Invoke(true);
        }
        else
        {
            firstToggle.isOn = true;
        }
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        mCallback = null;
        --TimeModel.Instance.TimeStop;
        --GameTempValue.MapMoveHotKeyLock;
        ListPool<int>.Recycle(mBackpackItemList);
    }

    private void InitToggles()
    {
        // Starting at -1 adds an extra "all" toggle ahead of the per-type ones; with 3 item types
        // this creates 4 toggles for types -1, 0, 1 and 2.
        for (int i = -1; i < ItemModel.Instance.mGameData.ItemTypeInfoList.Count; i++)
        {
            // Copies the loop variable so that each toggle's closure keeps its own type.
            int type = i;
            var tContainer = mContainer[mTogglesList.InstantiateItem(-1, true)];
            if (type != -1)
            {
                tContainer["Name"].Text.text =
                    Singleton<LocalizationManager>.Instance.GetText(ItemModel.Instance.mGameData.ItemTypeInfoList[i].NameID);
            }
            else
            {
                tContainer["Name"].Text.text = "全部";
            }
            tContainer.SetToggleOnValueChanged(isOn =>
            {
                if (isOn)
                {
                    mType = type;
                    UpdateItemList();
                }
            });
        }
    }

    private void UpdateItemList()
    {
        mBackpackItemList.Clear();
        // A single type copies only that type's list, while -1 appends every type's list in
        // dictionary enumeration order.
        if (mType != -1)
        {
            mBackpackItemList.AddRange(ItemModel.Instance.mUserData.BackpackDict[mType]);
        }
        else
        {
            foreach (var temp in ItemModel.Instance.mUserData.BackpackDict)
            {
                mBackpackItemList.AddRange(temp.Value);
            }
        }
        // The dynamic list then calls InitItem for each row it shows.
        mItemList.SetDynamicTotalCount(mBackpackItemList.Count);
    }

    public void InitItem(Transform trans, int index)
    {
        // Skips building rows while the panel is closed, when mBackpackItemList has already been
        // recycled.
        if (!isOpen)
        {
            return;
        }

        var itemData = ItemModel.Instance.GetItemDataByID(mBackpackItemList[index]);
        var container = mContainer[trans];
        container["Name"].TextMeshProUGUI.text = itemData.GetName();
        container["Amount"].TextMeshProUGUI.SetText(itemData.Amount.ToZstring());
        container.GetComponent<ToolTip>().Init(PanelEnum.ItemDetail, itemData, false);

        // Rows are reused, so the old listener is removed before isOn is reset. That way the reset
        // does not fire the previous item's OnSelectItem before the new one is bound.
        container.Toggle.onValueChanged.RemoveAllListeners();
        container.Toggle.isOn = false;
        container.SetToggleOnValueChanged(x => OnSelectItem(itemData, x));
    }

    public void OnSelectItem(ItemData itemData, bool isSelect)
    {
        if (!isSelect)
        {
            mCurItemID = -1;
            mContainer["ItemName"].Text.text = "?";
            return;
        }

        // Selecting an item fills the amount field with its full stack, so confirming right away
        // hands over everything.
        mCurItemID = itemData.ID;
        mContainer["ItemName"].Text.text = itemData.GetName();
        mMaxAmount = itemData.Amount;
        mInput.text = mMaxAmount.ToString();
    }

    // End Edit
    public void OnEndEditAmount()
    {
        // An empty field or a value below 1 becomes 1, and a value above the cap becomes the cap;
        // for example, with a cap of 5, "8" becomes "5".
        if (mInput.text.Length == 0 || int.Parse(mInput.text) < 1)
        {
            mInput.text = "1";
            return;
        }

        if(int.Parse(mInput.text) > mMaxAmount)
        {
            mInput.text = mMaxAmount.ToString();
        }
    }

    public void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.SelectBackpack);
    }

    public void OnConfirmBtn()
    {
        // A positive amount reports the item ID, the amount and whether money mode was on, and the
        // panel closes in either case.
        int amount = int.Parse(mInput.text);
        if (amount > 0)
        {
            mCallback(mCurItemID, amount, MoneyToggle.isOn);
        }
        UIManager.Instance.CloseUnique(PanelEnum.SelectBackpack);
    }
}
