/*
 * Edits a RandomItem: which item it gives, its probability and its minimum and maximum amount. The
 * dropdown lists item types; choosing one loads that type's items from ItemModel into a pooled
 * list cached per type, and the dynamic item list draws its rows from that cache through InitItem.
 * Toggling a row records mCurItemInfoID. OK copies that ID and the three fields into the
 * RandomItem, calls the callback and closes; Close writes nothing back. Show takes pooled storage
 * that Hide returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelEditorRandomItem : PanelBase
{
    private ItemList mItemList;
    private Dropdown mDropdown;
    private InputField mGenerateProbInput;
    private InputField mMinAmountInput;
    private InputField mMaxAmountInput;
    private bool mFirstShow = true;
    private Dictionary<int, List<ItemInfo>> mItemInfoDict;
    private Action mCallback;
    private RandomItem mItem;
    private string mCurItemInfoID;

    public override void Init(params object[] args)
    {
        mItemList = mContainer["ItemList"].ItemList;
        mItemList.Init(InitItem);

        mGenerateProbInput = mContainer["GenerateProbability"].InputField;
        mGenerateProbInput.onEndEdit.AddListener(a => OnEndEditGenerateProbability());

        mMaxAmountInput = mContainer["MaxAmount"].InputField;
        mMaxAmountInput.onEndEdit.AddListener(a => OnEndEditMaxAmount());

        mMinAmountInput = mContainer["MinAmount"].InputField;
        mMinAmountInput.onEndEdit.AddListener(a => OnEndEditMinAmount());

        mDropdown = mContainer["Dropdown"].Dropdown;
        mDropdown.ClearOptions();
        
        var typeInfoList = ItemModel.Instance.GetItemTypeInfoList();
        // Options are added in the order of the type info list, and the selected index is later
        // used directly as the item type.
        foreach (var typeInfo in typeInfoList)
        {
            var optionData = new Dropdown.OptionData(Singleton<LocalizationManager>.Instance.GetText(typeInfo.NameID));
            mDropdown.options.Add(optionData);
        }
        mDropdown.onValueChanged.AddListener(OnSelectItemType);

        mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {

    }

    public override void Show(params object[] args)
    {
        mFirstShow = true;
        // args must hold the RandomItem and an Action. The dictionary comes from a pool and is
        // returned in Hide, together with every cached list.
        mItemInfoDict = DictionaryPool<int, List<ItemInfo>>.Get();
        mItem = (RandomItem)args[0];
        mCallback = (Action)args[1];
        mGenerateProbInput.text = mItem.Probability.ToString();
        mMaxAmountInput.text = mItem.MaxAmount.ToString();
        mMinAmountInput.text = mItem.MinAmount.ToString();
        var itemInfo = ItemModel.Instance.GetItemInfoByID(mItem.InfoID);
        int type = 0;
        if (itemInfo != null)
        {
            type = itemInfo.Type;
        }
        // Setting the dropdown to the value it already has would not raise onValueChanged, so in
        // that case the type is loaded directly.
        if (mDropdown.value == type)
        {
            OnSelectItemType(type);
        }
        else
        {
            mDropdown.value = type;
        }
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        mCurItemInfoID = null;
        mCallback = null;
        mItem = null;
        foreach(var list in mItemInfoDict.Values)
        {
            ListPool<ItemInfo>.Recycle(list);
        }
        DictionaryPool<int, List<ItemInfo>>.Recycle(mItemInfoDict);
    }

    public void OnSelectItemType(int value)
    {
        mCurItemInfoID = string.Empty;
        if (!mItemInfoDict.TryGetValue(value, out var list))
        {
            list = ListPool<ItemInfo>.Get();
            ItemModel.Instance.GetItemInfosByType(ref list, value);
            mItemInfoDict[value] = list;
        }
        // The first type selection after Show keeps the item's current InfoID; later type changes
        // select the first item of the new type.
        if (!mFirstShow)
        {
            mCurItemInfoID = list[0].ID;
        }
        else
        {
            mFirstShow = false;
            mCurItemInfoID = mItem.InfoID;
        }
        mItemList.SetDynamicTotalCount(list.Count);
    }

    private void InitItem(Transform trans, int index)
    {
        // Rows read from the cached list of the currently selected type, and index is the row's
        // position in that list.
        var itemInfo = mItemInfoDict[mDropdown.value][index];
        var container = mContainer[trans];
        container["Name"].Text.text = itemInfo.GetName();
        // Listeners are removed before the toggle is cleared, so clearing it does not change
        // mCurItemInfoID. The row is then turned on if it holds the current item.
        container.CustomToggle.onValueChanged.RemoveAllListeners();
        container.CustomToggle.isOn = false;
        container.SetCustomToggleOnValueChanged((isOn) =>
        {
            if (isOn)
            {
                mCurItemInfoID = itemInfo.ID;
            }
        });
        if (mCurItemInfoID == itemInfo.ID)
        {
            container.CustomToggle.isOn = true;
        }
    }

    public void OnEndEditGenerateProbability()
    {
        // An empty or zero probability is replaced by "0.1".
        if(mGenerateProbInput.text.Length == 0 || float.Parse(mGenerateProbInput.text) == 0)
        {
            mGenerateProbInput.text = "0.1";
        }
    }

    public void OnEndEditMaxAmount()
    {
        // An empty amount, or one below 1, becomes "1"; the minimum and maximum are checked
        // separately.
        if (mMaxAmountInput.text.Length == 0 || int.Parse(mMaxAmountInput.text) < 1)
        {
            mMaxAmountInput.text = "1";
        }
    }

    public void OnEndEditMinAmount()
    {
        if (mMinAmountInput.text.Length == 0 || int.Parse(mMinAmountInput.text) < 1)
        {
            mMinAmountInput.text = "1";
        }
    }

    public void OnOKBtn()
    {
        // Nothing is written back and the panel stays open until an item is selected.
        if(!string.IsNullOrEmpty(mCurItemInfoID))
        {
            mItem.InfoID = mCurItemInfoID;
            mItem.Probability = float.Parse(mGenerateProbInput.text);
            mItem.MinAmount = int.Parse(mMinAmountInput.text);
            mItem.MaxAmount = int.Parse(mMaxAmountInput.text);
            mCallback();
            UIManager.Instance.Close(this);
        }
    }

    public void OnCloseBtn()
    {
        UIManager.Instance.Close(this);
    }

}
