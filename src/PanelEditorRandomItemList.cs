/*
 * Edits a list of RandomItem entries on a working copy, so that Close leaves the caller's list
 * untouched and OK writes the copy back and runs the caller's callback. Show builds one row per
 * entry. Each row's toggle records the shared selection (entry and row), which double-click
 * editing and deletion then act on. Adding and editing open the EditorRandomItem panel with a
 * callback that updates the rows when it runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class PanelEditorRandomItemList : PanelBase
{
    private ItemList mItemList = null;
    private List<RandomItem> mOriginList = null;
    private List<RandomItem> mTempList = null;
    private RandomItem mSelectedItem = null;
    private TransformContainer mSelectedContainer = null;
    private System.Action mCallback = null;

    public override void Init(params object[] args)
    {
        mItemList = mContainer["ItemList"].ItemList;
        mItemList.Init();
        mContainer["AddBtn"].SetButtonOnClick(OnAddBtn);
        mContainer["DeleteBtn"].SetButtonOnClick(OnDeleteBtn);
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mOriginList = args[0] as List<RandomItem>;
        mCallback = args[1] as System.Action;
        
        // Copy made by CloneObject; every edit goes to this list until OK.
        mTempList = mOriginList.CloneObject<List<RandomItem>>(true);

        ShowItemList();
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        mCallback = null;
        // Clears the selection so the next Show does not act on a row from this display.
        mSelectedItem = null;
        mSelectedContainer = null;
    }

    private void ShowItemList()
    {
        mItemList.Clear();
        foreach (var item in mTempList)
        {
            AddNewItem(item);
        }
    }

    private void AddNewItem(RandomItem randomItem)
    {
        var index = mItemList.InstantiateItem();
        var container = mContainer[index];
        var info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(randomItem.InfoID);
        container["Name"].Text.text = info.GetName();
        container["Amount"].Text.text = randomItem.MinAmount.ToString() + "-" + randomItem.MaxAmount.ToString();
        container["Probability"].Text.text = string.Format("{0:P}", randomItem.Probability);
        // The toggle is reset before the new handler is attached, so setting isOn here cannot
        // change the selection.
        container.CustomToggle.onValueChanged.RemoveAllListeners();
        container.CustomToggle.isOn = false;
        container.SetCustomToggleOnValueChanged(isOn => 
        {
            // Only turning a toggle on changes the selection; turning one off leaves the previous
            // selection in place.
            if (isOn == true)
            {
                mSelectedItem = randomItem;
                mSelectedContainer = container;
            }
        });
        container.SetOnDoubleClick((go, eventData) =>
        {
            // Edits whatever is currently selected, which clicking this row's toggle normally
            // sets.
            OnItemDoubleClick();
        });
        container.Active = true;
    }

    private void OnItemDoubleClick()
    {
        // Reads the selection fields when it runs and rewrites that row's text in place.
        System.Action refreshCallback = () =>
        {
            var info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(mSelectedItem.InfoID);
            mSelectedContainer["Name"].Text.text = info.GetName();
            mSelectedContainer["Amount"].Text.text = mSelectedItem.MinAmount.ToString() + "-" + mSelectedItem.MaxAmount.ToString();
            mSelectedContainer["Probability"].Text.text = string.Format("{0:P}", mSelectedItem.Probability);
        };

        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorRandomItem, mSelectedItem, refreshCallback);
    }

    private void OnOKBtn()
    {
        mOriginList.Clear();
        // Refills the caller's own list instance rather than replacing it, so the caller's
        // reference sees the result.
        mOriginList.AddRange(mTempList);
        mCallback();
        mTempList.Clear();
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }

    private void OnCloseBtn()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }

    private void OnAddBtn()
    {
        var newItem = new RandomItem()
        {
            InfoID = "0",
            MinAmount = 1,
            MaxAmount = 1,
            Probability = 1,
        };
        // The entry joins both the rows and mTempList only when the callback runs, keeping row
        // index equal to list index.
        System.Action addCallback = () => 
        {
            AddNewItem(newItem);
            mTempList.Add(newItem);
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorRandomItem, newItem, addCallback);
    }

    private void OnDeleteBtn()
    {
        if (mSelectedItem != null)
        {
            // Relies on that alignment: the removed row's index is the entry's index in mTempList.
            var index = mItemList.RemoveItem(mSelectedContainer.transform);
            mTempList.RemoveAt(index);
            if (mItemList.Count == 0)
            {
                mSelectedContainer = null;
                mSelectedItem = null;
            }
            else
            {
                //有后面无前面
                if (index != mItemList.Count)
                {
                    mContainer[mItemList.GetItem(index)].CustomToggle.isOn = true;
                }
                //无后面有前面
                else
                {
                    mContainer[mItemList.GetItem(index - 1)].CustomToggle.isOn = true;
                }
            }
        }
    }
}
