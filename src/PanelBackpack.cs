/*
 * Shows the player's backpack as a list filtered by item type, along with current load against
 * maximum load, and lets the player drop or use a chosen item. Init wires buttons and the list's
 * row callback once. Show takes a pooled ID list, builds the type toggles on first show and
 * subscribes to backpack changes; Hide returns the list and unsubscribes. A toggle sets mType and
 * UpdateItemList refills mBackpackItemList, whose entries InitBackpackItem reads by row index.
 * Clicking a row stores SelectedItemID, which the popup, drop and use handlers later resolve again
 * through ItemModel.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelBackpack : PanelBase
{
    private ItemList mItemList;
    private ItemList mTogglesList;
    /// <summary>
    /// Item IDs for the current filter, indexed by row; taken from ListPool in Show and recycled in
    /// Hide.
    /// </summary>
    private List<int> mBackpackItemList;
    /// <summary>
    /// -1 means all types; any other value is an index into ItemTypeInfoList and a key of
    /// BackpackDict.
    /// </summary>
    private int mType;
    private RectTransform mPopupMenuRectTransform;
    /// <summary>
    /// Only the ID is kept, so each handler looks the item up again and sees its current amount, or
    /// null.
    /// </summary>
    private int SelectedItemID;
    private TransformContainer mDropItemRoot;
    private GameObject UseBtnGO;
    /// <summary>
    /// Toggles are created once per panel instance; later shows only rebuild the list.
    /// </summary>
    private bool Inited;

    public override void Init(params object[] args)
    {
        mTogglesList = mContainer["Toggles"].ItemList;
        mTogglesList.Init(null);

        mItemList = mContainer["ItemList"].ItemList;
        mItemList.Init(InitBackpackItem);

        mPopupMenuRectTransform = mContainer["PopupMenu"].rectTransform;
        mDropItemRoot = mContainer["DropItemRoot"];

        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
        mContainer["DropBtn"].SetButtonOnClick(OnDropBtn);

        mDropItemRoot["OKBtn"].SetButtonOnClick(OnDropItemOKBtn);
        mDropItemRoot["CloseBtn"].SetButtonOnClick(OnDropItemCloseBtn);

        UseBtnGO = mContainer["UseBtn"].transform.gameObject;
        mContainer[UseBtnGO.transform].SetButtonOnClick(OnUseBtn);

        mDropItemRoot["InputField"].SetInputFieldOnEndEdit(OnEndEditDropItemAmount);
    }

    public override void UnInit()
    {

    }

    public override void Show(params object[] args)
    {
        // Must precede InitToggles, because the toggle handler clears and refills this list.
        mBackpackItemList = ListPool<int>.Get();

        InitToggles();

        int maxBackpackLoad = SingletonMonoBehaviour<ItemModel>.Instance.MaxBackpackLoad;
        int currentBackpackLoad = SingletonMonoBehaviour<ItemModel>.Instance.CurrentBackpackLoad;
        mContainer["MaxLoad"].TextMeshProUGUI.SetText(Extension.ToZstring(maxBackpackLoad));
        mContainer["CurrentLoad"].TextMeshProUGUI.SetText(Extension.ToZstring(currentBackpackLoad));
        // Load text turns red only when strictly over capacity; equal load stays white.
        if (currentBackpackLoad > maxBackpackLoad)
        {
            mContainer["CurrentLoad"].TextMeshProUGUI.color = Color.red;
        }
        else
        {
            mContainer["CurrentLoad"].TextMeshProUGUI.color = Color.white;
        }

        // Added here and removed in Hide, so changes only rebuild the list while the panel is
        // shown.
        EventDispatcher.AddListener<int>("Inventory.OnBackpackChanged", OnBackpackChanged);
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        ListPool<int>.Recycle(mBackpackItemList);

        EventDispatcher.RemoveListener<int>("Inventory.OnBackpackChanged", OnBackpackChanged);
    }

    private void OnCloseBtn()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }

    private void InitToggles()
    {
        if (!Inited)
        {
            Inited = true;
            // Starting at -1 adds an extra "all" toggle first; with three item types this makes
            // four toggles for types -1, 0, 1 and 2.
            for (int i = -1; i < SingletonMonoBehaviour<ItemModel>.Instance.mGameData.ItemTypeInfoList.Count; i++)
            {
                // Copies the loop variable, because a for-loop variable is shared across
                // iterations and each closure needs its own type.
                int type = i;
                TransformContainer toggle = mContainer[mTogglesList.InstantiateItem()];
                if (type != -1)
                {
                    toggle["Name"].Text.text = Singleton<LocalizationManager>.Instance.GetText(SingletonMonoBehaviour<ItemModel>.Instance.mGameData.ItemTypeInfoList[i].NameID);
                }
                else
                {
                    toggle["Name"].Text.text = "全部";
                }

                // Only the toggle being switched on acts; the one switching off is ignored.
                toggle.SetToggleOnValueChanged((bool isOn) =>
                {
                    if (isOn)
                    {
                        mType = type;
                        UpdateItemList();
                    }
                });
            }

            // Switching the first, "all" toggle on runs its handler, which sets mType to -1 and
            // fills the list.
            mContainer[mTogglesList.GetItem(0)].Toggle.isOn = true;
        }
        else
        {
            // On later shows the last chosen filter is kept and only its contents are refreshed.
            UpdateItemList();
        }
    }

    private void UpdateItemList()
    {
        mBackpackItemList.Clear();
        if (mType != -1)
        {
            // The indexer needs BackpackDict to hold a key for mType.
            mBackpackItemList.AddRange(SingletonMonoBehaviour<ItemModel>.Instance.mUserData.BackpackDict[mType]);
        }
        else
        {
            // The "all" view concatenates every type's list in dictionary enumeration order.
            foreach (KeyValuePair<int, List<int>> pair in SingletonMonoBehaviour<ItemModel>.Instance.mUserData.BackpackDict)
            {
                mBackpackItemList.AddRange(pair.Value);
            }
        }

        // The new total sets how many rows the list shows, each filled through InitBackpackItem.
        mItemList.SetDynamicTotalCount(mBackpackItemList.Count);

        int maxBackpackLoad = SingletonMonoBehaviour<ItemModel>.Instance.MaxBackpackLoad;
        int currentBackpackLoad = SingletonMonoBehaviour<ItemModel>.Instance.CurrentBackpackLoad;
        mContainer["CurrentLoad"].TextMeshProUGUI.SetText(Extension.ToZstring(currentBackpackLoad));
        if (currentBackpackLoad > maxBackpackLoad)
        {
            mContainer["CurrentLoad"].TextMeshProUGUI.color = Color.red;
        }
        else
        {
            mContainer["CurrentLoad"].TextMeshProUGUI.color = Color.white;
        }
    }

    private void InitBackpackItem(Transform trans, int index)
    {
        // Rows filled while the panel is closed are skipped.
        if (!isOpen)
        {
            return;
        }

        TransformContainer container = mContainer[trans];
        ItemData itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(mBackpackItemList[index]);

        container["Name"].TextMeshProUGUI.text = itemData.GetName();
        container.SetButtonOnClick(() =>
        {
            SelectedItemID = itemData.ID;
            OnItemClick();
        });
        container["Amount"].TextMeshProUGUI.SetText(Extension.ToZstring(itemData.Amount));

        // Attaches this item's data to the row's tooltip, opening the ItemDetail panel.
        container.GetComponent<ToolTip>().Init(PanelEnum.ItemDetail, itemData, false);
    }

    private void OnItemClick()
    {
        ItemData itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(SelectedItemID);
        ItemInfo itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(itemData.InfoID);

        // The Use entry appears only for items with the Useable attribute.
        UseBtnGO.SetActive(itemInfo.CheckAttributes(ItemInfoAttributes.Useable));

        Vector2 pos;
        // Converts the mouse position into the popup parent's local space with the canvas camera,
        // so the menu opens at the cursor.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mPopupMenuRectTransform.parent as RectTransform, Input.mousePosition, mLayer.canvas.worldCamera, out pos);
        mPopupMenuRectTransform.localPosition = pos;
        mPopupMenuRectTransform.gameObject.SetActive(true);

        // The blocker's callback hides the popup menu.
        SingletonMonoBehaviour<UIManager>.Instance.AddBlocker(PanelID, mLayer, () =>
        {
            mPopupMenuRectTransform.gameObject.SetActive(false);
        });
    }

    private void OnDropBtn()
    {
        ItemData itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(SelectedItemID);
        if (itemData != null)
        {
            mDropItemRoot["ItemName"].Text.text = itemData.GetName();
            // Each drop dialog starts at an amount of 1.
            mDropItemRoot["InputField"].InputField.text = 1.ToString();
            mDropItemRoot.SetActive(true);
        }
        mPopupMenuRectTransform.gameObject.SetActive(false);

        // Hides the menu and removes the blocker keyed by this transform's instance ID.
        SingletonMonoBehaviour<UIManager>.Instance.RemoveBlocker(transform.GetInstanceID());
    }

    private void OnDropItemOKBtn()
    {
        ItemData itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(SelectedItemID);
        if (itemData != null)
        {
            // The amount is capped at what is held; typing 10 with 4 held drops 4. The lower bound
            // of 1 comes from OnEndEditDropItemAmount.
            int amount = int.Parse(mDropItemRoot["InputField"].InputField.text);
            if (amount > itemData.Amount)
            {
                amount = itemData.Amount;
            }

            // Drops at the player's current location and region from MapModel.
            SingletonMonoBehaviour<ItemModel>.Instance.DropItemInMap(
                itemData,
                amount,
                SingletonMonoBehaviour<MapModel>.Instance.mUserData.LocationID,
                SingletonMonoBehaviour<MapModel>.Instance.mUserData.RegionID,
                true);

            // Rebuilds the rows so the new amount or a removed item is shown.
            UpdateItemList();
        }

        mDropItemRoot.SetActive(false);
    }

    private void OnDropItemCloseBtn()
    {
        mDropItemRoot.SetActive(false);
    }

    private void OnUseBtn()
    {
        // Only the first selected character uses the item.
        Action<List<int>> OnSelected = (selectedChrIDList) =>
        {
            ItemData itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(SelectedItemID);
            if (itemData != null)
            {
                SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(selectedChrIDList[0]).UseItem(itemData);
            }
        };
        // Returning an empty string for every character.
        Func<int, string> DisableFunc = (chrID) =>
        {
            return string.Empty;
        };
        // Orders candidates by ascending character ID.
        Comparison<int> Comparer = (chrID1, chrID2) =>
        {
            return chrID1.CompareTo(chrID2);
        };

        // Opens the character picker with the dispatched character IDs from MapModel.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectCharacter, 1, OnSelected, DisableFunc, Comparer, true, SingletonMonoBehaviour<MapModel>.Instance.mUserData.DispatchedChrIDList);

        mPopupMenuRectTransform.gameObject.SetActive(false);

        SingletonMonoBehaviour<UIManager>.Instance.RemoveBlocker(transform.GetInstanceID());
    }

    private void OnEndEditDropItemAmount(string value)
    {
        ItemData itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(SelectedItemID);
        if (itemData != null)
        {
            // Empty or below-1 input is reset to 1, and input above the held amount becomes that
            // amount; with 5 held, "0" becomes "1" and "7" becomes "5".
            if (value.Length == 0 || int.Parse(value) < 1)
            {
                mDropItemRoot["InputField"].InputField.text = 1.ToString();
                return;
            }

            int amount = int.Parse(value);
            if (amount > itemData.Amount)
            {
                mDropItemRoot["InputField"].InputField.text = itemData.Amount.ToString();
            }
        }
    }

    private void OnBackpackChanged(int itemType)
    {
        // Rebuilds only when the changed type matches the filter or the filter shows all types.
        if (mType == itemType || mType == -1)
        {
            UpdateItemList();
        }
    }
}
