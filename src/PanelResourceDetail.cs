/*
 * Shows stock details for one resource type, read from args[0]. Type 1 shows the money total with
 * an upper-limit row. Every other type hides that row, asks ItemModel for per-item amounts and a
 * total, and lists the items sorted by their Value property. The pooled dictionary and list are
 * borrowed inside using blocks, so they are returned when Show finishes.
 */
using UnityEngine;
using TMPro;

public class PanelResourceDetail : PanelBase
{
    public ItemList InfoList;
    public TextMeshProUGUI UpperLimitText;
    public TextMeshProUGUI StockText;

    private int mResourceType;

    public override void Init(params object[] args)
    {
        InfoList.Init(null);
    }

    public override void Show(params object[] args)
    {
        mResourceType = (int)args[0];
        // Cleared in both branches, so type 1 shows an empty item list.
        InfoList.Clear(true);

        if (mResourceType == 1)
        {
            UpperLimitText.transform.parent.gameObject.SetActive(true);
            UpperLimitText.text = "1000000";
            StockText.SetText(ItemModel.Instance.GetMoney().ToZstring());
        }
        else
        {
            UpperLimitText.transform.parent.gameObject.SetActive(false);
            using (DictionaryPool<string, int>.Block(out var itemDict))
            {
                // GetResourceDetail fills itemDict with item ID to amount and returns the amount
                // shown as stock.
                int amount = ItemModel.Instance.GetResourceDetail(mResourceType, itemDict);
                using (ListPool<string>.Block(out var itemDataList))
                {
                    foreach (var kvp in itemDict)
                    {
                        itemDataList.Add(kvp.Key);
                    }

                    // Keys are copied into a list first because a dictionary cannot be sorted;
                    // rows are then created in the sorted order.
                    itemDataList.Sort(SortItemInfoList);
                    for (int i = 0; i < itemDataList.Count; i++)
                    {
                        string itemInfoID = itemDataList[i];
                        ItemInfo itemInfo = ItemModel.Instance.GetItemInfoByID(itemInfoID);
                        TransformContainer container = mContainer[InfoList.InstantiateItem(-1, true)];
                        container["Name"].TextMeshProUGUI.text = itemInfo.GetName();
                        container["Value"].TextMeshProUGUI.SetText(itemDict[itemInfoID].ToZstring());
                    }
                }

                StockText.SetText(amount.ToZstring());
            }
        }
    }

    /// <summary>
    /// Orders by ascending Value, with equal values ordered by ID string comparison. Example:
    /// values 10 and 5 put the item worth 5 first; two items both worth 5 are ordered by ID.
    /// </summary>
    private int SortItemInfoList(string infoID1, string infoID2)
    {
        ItemInfo info1 = ItemModel.Instance.GetItemInfoByID(infoID1);
        ItemInfo info2 = ItemModel.Instance.GetItemInfoByID(infoID2);

        int value1 = info1.GetProperty(ItemProperty.Value);
        int value2 = info2.GetProperty(ItemProperty.Value);
        if (value1 == value2)
        {
            return infoID1.CompareTo(infoID2);
        }
        return value1.CompareTo(value2);
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {

    }

    public override void UnInit()
    {

    }
}
