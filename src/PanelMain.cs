/// <summary>
/// The main screen: the screens the school is run from (backpack, work schedule, resource
/// details, save slots, build menu) and the school's buildings, each opening its own screen.
/// </summary>
public class PanelMain : PanelBase
{
    private ItemList mResourceList;
    private ItemList mBuildingList;

    public override void Init(params object[] args)
    {
        mContainer["BackpackBtn"].SetButtonOnClick(() => UIManager.Instance.OpenUnique(PanelEnum.Backpack));
        mContainer["ScheduleBtn"].SetButtonOnClick(() => UIManager.Instance.OpenUnique(PanelEnum.Schedule));
        mContainer["SaveBtn"].SetButtonOnClick(() => UIManager.Instance.OpenUnique(PanelEnum.Archieve, ArchieveType.Save));
        mContainer["BuildBtn"].SetButtonOnClick(() => UIManager.Instance.OpenUnique(PanelEnum.CityBuildSelect));
        mResourceList = mContainer["ResourceList"].ItemList;
        mResourceList.Init();
        for (int i = (int)ResourceType.Money; i < (int)ResourceType.Count; i++)
        {
            int resourceType = i;
            var ui = mContainer[mResourceList.InstantiateItem()];
            ui["Name"].TextMeshProUGUI.text = ((ResourceType)resourceType).ToChinese();
            ui.SetButtonOnClick(() => UIManager.Instance.OpenUnique(PanelEnum.ResourceDetail, resourceType));
        }
        mBuildingList = mContainer["BuildingList"].ItemList;
        mBuildingList.Init();
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        UpdateBuildingList();
        EventDispatcher.AddListener<int>("Building.AddBuilding", OnAddBuilding);
        EventDispatcher.AddListener<int>("Building.RemoveBuilding", UpdateBuildingList);
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener<int>("Building.AddBuilding", OnAddBuilding);
        EventDispatcher.RemoveListener<int>("Building.RemoveBuilding", UpdateBuildingList);
    }

    private void OnAddBuilding(int buildingID)
    {
        UpdateBuildingList();
    }

    /// <summary>
    /// "Building.RemoveBuilding" comes before the building is removed, so its row is left out here,
    /// as are buildings whose info the game data lacks (the debug panel lays some out).
    /// </summary>
    private void UpdateBuildingList(int removedID = -1)
    {
        mBuildingList.Clear(true);
        foreach (var data in BuildingModel.Instance.GetAllBuildingData().Values)
        {
            if (data.ID == removedID || BuildingModel.Instance.GetBuildingInfoByID(data.InfoID) == null)
            {
                continue;
            }
            int buildingID = data.ID;
            var ui = mContainer[mBuildingList.InstantiateItem()];
            ui["Name"].TextMeshProUGUI.text = BuildingModel.Instance.GetBuildingName(data.InfoID);
            ui.SetButtonOnClick(() => BuildingModel.Instance.OpenBuildingUI(buildingID));
        }
    }
}
