/*
 * A sub-page driven by its owning panel: Init borrows the owner's TransformContainer, and Show
 * takes a building ID in args[0] and lists one row per entry of that building's DecorationList,
 * with the item's name and its decoration detail. Duplicate entries give duplicate rows.
 */
using UnityEngine;

/// <summary>
/// The facilities page of a building: the decorations placed in it and what each one adds.
/// </summary>
public class PanelDecoration : MonoBehaviour
{
    private TransformContainer mContainer;
    private ItemList mDecorationList;

    public void Init(PanelBase panelBase)
    {
        mContainer = panelBase.Container;
        mDecorationList = mContainer["PlacedDecorationList"].ItemList;
        mDecorationList.Init();
    }

    public void UnInit()
    {
    }

    public void Show(params object[] args)
    {
        // args[0] must be a boxed int; the cast throws on anything else.
        BuildingData buildingData = BuildingModel.Instance.GetBuildingDataByID((int)args[0]);
        mDecorationList.Clear(true);
        for (int i = 0; i < buildingData.DecorationList.Count; i++)
        {
            ItemInfo itemInfo = ItemModel.Instance.GetItemInfoByID(buildingData.DecorationList[i]);
            TransformContainer container = mContainer[mDecorationList.InstantiateItem()];
            container["Name"].TextMeshProUGUI.text = itemInfo.GetName();
            container["Detail"].TextMeshProUGUI.text = itemInfo.GetDecorationExtraDetail();
        }
    }

    public void Hide()
    {
    }
}
