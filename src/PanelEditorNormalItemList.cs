/*
 * Edits a list of NormalItem entries through a working copy. Show clones the caller's list, and
 * each row in the ItemList stands for one entry of that copy, in the same order. Add and
 * double-click open the EditorNormalItem panel and apply its result through a callback. Delete
 * removes the selected row and the matching copy entry. OK writes the copy back into the caller's
 * list and runs the caller's callback, while Close leaves the caller's list as it was.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PanelEditorNormalItemList:PanelBase
{
    private ItemList mItemList;
    private List<NormalItem> mOriginList;
    /// <summary>
    /// Working copy that every edit changes; its order must match the rows in mItemList, because
    /// Delete removes from both at the same index.
    /// </summary>
    private List<NormalItem> mTempList;
    /// <summary>
    /// Set only when a row's toggle turns on; turning a toggle off does not clear it, and it is
    /// cleared only when the last row is deleted.
    /// </summary>
    private NormalItem mSelectedItem;
    private TransformContainer mSelectedContainer;
    private Action mCallback;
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
        // args[0] is the list to edit and args[1] runs after OK; both are cast without a null
        // check.
        mOriginList = args[0] as List<NormalItem>;
        mCallback = args[1] as Action;
        mTempList = mOriginList.CloneObject();
        ShowItemList();
    }
    public override void Refresh(params object[] args)
    {
    }
    public override void Hide()
    {
    }
    private void ShowItemList()
    {
        mItemList.Clear();
        foreach (NormalItem item in mTempList)
        {
            AddNewItem(item);
        }
    }
    private void AddNewItem(NormalItem normalItem)
    {
        Transform item=mItemList.InstantiateItem();
        TransformContainer container=mContainer[item];
        ItemInfo itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(normalItem.InfoID);
        container["Name"].Text.text = itemInfo.GetName();
        container["Amount"].Text.text=normalItem.MaxAmount.ToString();
        // Dropping old listeners and the on state first means a row from InstantiateItem starts
        // unselected and reports only this entry.
        container.CustomToggle.onValueChanged.RemoveAllListeners();
        container.CustomToggle.isOn = false;
        container.SetCustomToggleOnValueChanged(delegate (bool isOn) {
            if (isOn)
            {
                mSelectedItem = normalItem;
                mSelectedContainer = container;
            }
        });
        container.SetOnDoubleClick(OnItemDoubleClick);
        container.Active = true;
    }
    private void OnItemDoubleClick(GameObject go,PointerEventData eventData)
    {
        Action callback = delegate ()
        {
            // Redraws the selected row from mSelectedItem after the editor panel calls back.
            ItemInfo itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(mSelectedItem.InfoID);
            mSelectedContainer["Name"].Text.text = itemInfo.GetName();
            mSelectedContainer["Amount"].Text.text = mSelectedItem.MaxAmount.ToString();
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorNormalItem, mSelectedItem, callback);
    }
    private void OnOKBtn()
    {
        // Clearing and refilling keeps the caller's list instance, so anyone holding that
        // reference sees the edits.
        mOriginList.Clear();
        mOriginList.AddRange(mTempList);
        mCallback.Invoke();
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }
    private void OnCloseBtn()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }
    private void OnAddBtn()
    {

        NormalItem normalItem = new NormalItem
        {
            InfoID = "0",
            MaxAmount = 1
        };
        // The new entry joins the rows and the copy only when the editor runs this callback.
        Action callback = delegate ()
        {
            AddNewItem(normalItem);
            mTempList.Add(normalItem);
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorNormalItem, normalItem, callback);
    }
    private void OnDeleteBtn()
    {
        if (mSelectedItem != null)
        {
            // RemoveItem returns the removed row's index, which is also that entry's index in
            // mTempList.
            int index= mItemList.RemoveItem(mSelectedContainer.transform);
            mTempList.RemoveAt(index);
            if (mItemList.Count == 0)
            {
                mSelectedContainer = null;
                mSelectedItem = null;
                return;
            }
            // Selects the row that moved into the freed slot, or the new last row if the last one
            // was deleted. For example, deleting index 2 of 3 rows leaves Count 2, so index 1 is
            // selected. Turning that toggle on updates both selection fields through the row's
            // handler.
            if (index != mItemList.Count)
            {
                mContainer[mItemList.GetItem(index)].CustomToggle.isOn = true;
            }
            else
            {
                mContainer[mItemList.GetItem(index-1)].CustomToggle.isOn = true;
            }  
        }
    }
}
