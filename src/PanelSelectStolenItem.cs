/*
 * Lists a map entity's backpack as toggles. Turning one on makes it the selection and computes the
 * leader's chance of stealing that whole stack, shown as a whole percentage. Show must run first:
 * it takes the entity ID and the callback from its arguments. Confirm copies the callback and the
 * selection to locals before it closes the panel, because Hide clears the callback field. It
 * invokes the callback only when an item was picked.
 */
using System;

/// <summary>
/// Picks what the leader steals from a map entity's backpack, showing the chance of the chosen
/// stack; the callback gets the thief, the entity, the item and the chance.
/// </summary>
public class PanelSelectStolenItem : PanelBase
{
    private ItemList mItemList;
    private string mEntityID;
    private Action<Character, string, ItemData, float> mCallback;
    /// <summary>
    /// Null until a toggle is turned on. Show resets it, so a reopened panel cannot confirm an item
    /// left over from an earlier showing.
    /// </summary>
    private ItemData mSelectedItem;
    /// <summary>
    /// The chance as a fraction, shown truncated: 0.375 × 100 = 37.5 shows as "37%". It is only
    /// read when mSelectedItem is set, and the two are always assigned together.
    /// </summary>
    private float mSuccessRate;

    public override void Init(params object[] args)
    {
        mItemList = mContainer["ItemList"].ItemList;
        mItemList.Init();
        mContainer["ConfirmBtn"].SetButtonOnClick(OnConfirmBtn);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mEntityID = (string)args[0];
        mCallback = (Action<Character, string, ItemData, float>)args[1];
        mSelectedItem = null;
        // The rate stays blank until an item is picked.
        mContainer["RateText"].Text.text = string.Empty;
        mItemList.Clear();
        var thief = CharacterModel.Instance.GetLeader();
        foreach (var itemID in MapEntityModel.Instance.GetEntityData(mEntityID).GetBackpackList())
        {
            var itemData = ItemModel.Instance.GetItemDataByID(itemID);
            var item = mContainer[mItemList.InstantiateItem()];
            item["Name"].Text.text = ItemModel.Instance.GetItemNameWithUnitByDataID(itemID, itemData.Amount);
            // Every toggle starts off, so nothing is selected until the player picks.
            item.Toggle.isOn = false;
            item.SetToggleOnValueChanged(isOn =>
            {
                // Only turning a toggle on acts. Turning one off keeps the last selection and
                // rate.
                if (isOn)
                {
                    mSelectedItem = itemData;
                    // The chance is worked out for the stack's full Amount, not for a single unit.
                    mSuccessRate = MapEntityModel.Instance.CalcStealingSuccessRate(thief, itemData, itemData.Amount);
                    mContainer["RateText"].Text.text = (int)(mSuccessRate * 100) + "%";
                }
            });
        }
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        mCallback = null;
    }

    public void OnConfirmBtn()
    {
        var callback = mCallback;
        var itemData = mSelectedItem;
        UIManager.Instance.CloseUnique(PanelEnum.SelectStolenItem);
        // With nothing selected, confirming only closes the panel.
        if (itemData != null)
        {
            callback(CharacterModel.Instance.GetLeader(), mEntityID, itemData, mSuccessRate);
        }
    }

    public void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.SelectStolenItem);
    }
}
