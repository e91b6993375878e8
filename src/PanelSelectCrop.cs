using System;

/// <summary>
/// Panel for choosing the crop to plant: one row per crop of the farm's product table; the chosen
/// crop is returned through the callback passed to Show.
/// </summary>
public class PanelSelectCrop : PanelBase
{
    private ItemList mCropList;
    private Action<CropInfo> mCallback;

    public override void Init(params object[] args)
    {
        mCropList = mContainer["CropList"].ItemList;
        mCropList.Init();
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mCallback = (Action<CropInfo>)args[0];
        mCropList.Clear();
        foreach (CropInfo cropInfo in FarmModel.Instance.mGameData.ProductTable)
        {
            TransformContainer item = mContainer[mCropList.InstantiateItem()];
            item["Name"].TextMeshProUGUI.text = ItemModel.Instance.GetItemInfoByID(cropInfo.ItemInfoID).GetName();
            item.SetButtonOnClick(() => OnSelectCrop(cropInfo));
        }
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        mCallback = null;
    }

    public void OnSelectCrop(CropInfo cropInfo)
    {
        Action<CropInfo> callback = mCallback;
        UIManager.Instance.CloseUnique(PanelEnum.SelectCrop);
        callback(cropInfo);
    }

    private void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.SelectCrop);
    }
}
