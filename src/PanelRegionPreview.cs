/*
 * Previews one region of a map. Show reads the map and region IDs from args[0] and args[1], fills
 * the name and description, and rebuilds the entity list with one row per entity ID, each showing
 * that entity's full name.
 */
using UnityEngine;

public class PanelRegionPreview : PanelBase
{
    private static class UIs
    {
        public const string RegionNameText = "RegionNameText";
        public const string RegionDescText = "RegionDescText";
        public const string EntityList = "EntityList";
        public const string EntityNameText = "EntityNameText";
    }

    private ItemList mEntityItemList;

    public override void Init(params object[] args)
    {
        mEntityItemList = mContainer["EntityList"].ItemList;
        mEntityItemList.Init(null);
    }

    public override void UnInit()
    {

    }

    public override void Show(params object[] args)
    {
        string map = (string)args[0];
        string region = (string)args[1];
        RegionInfo regionInfo = MapModel.Instance.GetRegionInfo(map, region);

        mContainer[UIs.RegionNameText].TextMeshProUGUI.text = regionInfo.GetName();
        mContainer[UIs.RegionDescText].TextMeshProUGUI.text = regionInfo.GetDesc();

        // Cleared first so entities from a previously previewed region do not remain.
        mEntityItemList.Clear(true);
        for (int i = 0; i < regionInfo.EntityIDList.Count; i++)
        {
            string entityID = regionInfo.EntityIDList[i];
            MapEntityData entityData = MapEntityModel.Instance.GetEntityData(entityID);

            Transform item = mEntityItemList.InstantiateItem(-1, true);
            // The name text is looked up inside the newly created row, not the panel root.
            mContainer[item][UIs.EntityNameText].TextMeshProUGUI.text = entityData.GetFullName();
        }
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {

    }
}
