using System;

/// <summary>
/// Asks how many of a stack lying on the map to pick up (all of it at first); the callback gets
/// the amount, kept between 1 and the stack.
/// </summary>
public class PanelPickItem : PanelBase
{
    private ItemData mItemData;
    private Action<int> mCallback;

    public override void Init(params object[] args)
    {
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mItemData = (ItemData)args[0];
        mCallback = (Action<int>)args[1];
        mContainer["ItemName"].Text.text = mItemData.GetName();
        mContainer["AmountInputField"].InputField.text = mItemData.Amount.ToString();
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        mCallback = null;
    }

    public void OnOKBtn()
    {
        var callback = mCallback;
        int.TryParse(mContainer["AmountInputField"].InputField.text, out int amount);
        amount = Math.Max(1, Math.Min(amount, mItemData.Amount));
        UIManager.Instance.CloseUnique(PanelEnum.PickItem);
        callback(amount);
    }

    public void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.PickItem);
    }
}
