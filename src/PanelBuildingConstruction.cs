/*
 * Shows a building under construction: its name with a suffix, a progress slider, and the
 * characters assigned to the build, each with a dispatch status and a button that removes it. Show
 * takes the building ID, looks up its data, builds the view and subscribes to five events; Hide
 * unsubscribes them and returns the status-text dictionary to the pool, so Show and Hide must
 * pair. The "GameUpdate" event keeps the slider in step with progress. Finishing the build closes
 * this panel and opens the building's own UI. The dispatch button opens character selection, whose
 * picks are scheduled to the build.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
/// <summary>
/// 建筑界面(建造中)
/// </summary>
public class PanelBuildingConstruction : PanelBase
{
    private int mBuildingID;
    private BuildingData mBuildingData;

    private ItemList mChrItemList;
    private Slider mProgressSlider;

    /// <summary>
    /// Maps a character ID to the status text in its row, so UpdateChrStatus can change one row
    /// without rebuilding the list.
    /// </summary>
    private Dictionary<int, Text> mChrStatusTextMap;

    public override void Init(params object[] args)
    {
        mChrItemList = mContainer["ChrList"].ItemList;
        mChrItemList.Init();
        mContainer["DispatchBtn"].SetButtonOnClick(OnDispatchChrBtnClick);
        mContainer["CancelBtn"].SetButtonOnClick(OnCancelBtnClick);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
        mProgressSlider = mContainer["ProgressSlider"].Slider;
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        // Taken from the pool before InitInfo, because UpdateChrList writes into it.
        mChrStatusTextMap = DictionaryPool<int, Text>.Get();

        mBuildingID = (int)args[0];
        mBuildingData = BuildingModel.Instance.GetBuildingDataByID(mBuildingID);
        InitInfo();
        EventDispatcher.AddListener<int>("Building.UpdateChrList", UpdateChrList);
        EventDispatcher.AddListener<int>("Building.FinishBuilding", OnFinishBuilding);
        EventDispatcher.AddListener("GameUpdate", GameUpdate);
        EventDispatcher.AddListener<int, int>("UpdateChrDispatch", UpdateChrStatus);
        EventDispatcher.AddListener<int>("Building.AfterAddBuilding", OnAddBuilding);
    }



    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener<int>("Building.UpdateChrList", UpdateChrList);
        EventDispatcher.RemoveListener<int>("Building.FinishBuilding", OnFinishBuilding);
        EventDispatcher.RemoveListener("GameUpdate", GameUpdate);
        EventDispatcher.RemoveListener<int, int>("UpdateChrDispatch", UpdateChrStatus);
        EventDispatcher.RemoveListener<int>("Building.AfterAddBuilding", OnAddBuilding);
        DictionaryPool<int, Text>.Recycle(mChrStatusTextMap);
    }

    private void GameUpdate()
    {
        // Assigns only on change rather than on every update tick.
        if (mProgressSlider.value != mBuildingData.BuildProgress)
        {
            mProgressSlider.value = mBuildingData.BuildProgress;
        }
    }
    private void InitInfo()
    {
        var buildingInfo = BuildingModel.Instance.GetBuildingInfoByID(mBuildingData.InfoID);
        mContainer["BuildingNameText"].Text.text = Singleton<LocalizationManager>.Instance.GetText(buildingInfo.NameID) + "(建造中)";

        // With maxValue at the total, the slider takes raw progress, e.g. 30 of 120 fills a
        // quarter.
        mProgressSlider.maxValue = buildingInfo.TotalProgress;
        mProgressSlider.value = mBuildingData.BuildProgress;

        UpdateChrList(mBuildingID);
    }
    private void UpdateChrList(int buildingID)
    {
        // These events arrive for any building, so only the one this panel shows is rebuilt.
        if (buildingID == mBuildingID)
        {
            mChrItemList.Clear(true);
            for (int i = 0; i < mBuildingData.ChrList.Count; i++)
            {
                var chrID = mBuildingData.ChrList[i];
                var chr = CharacterModel.Instance.GetChrByID(chrID);
                var remoteInfo = mChrItemList.InstantiateItem();
                var container = mContainer[remoteInfo];
                container["Name"]["Text"].Text.text = chr.GetName();

                mChrStatusTextMap[chrID] = container["Status"].Text;
                mChrStatusTextMap[chrID].text = CharacterModel.Instance.GetDispatchingNameByChrID(chr.ID);

                container["RestBtn"].SetButtonOnClick(()=>
                {
                    // Unschedules the character, rebuilds this list and broadcasts so other views
                    // of the building refresh.
                    BuildingModel.Instance.UnScheduleConstruction(mBuildingID, chrID);
                    UpdateChrList(buildingID);
                    EventDispatcher.Broadcast("Building.UpdateBuildingItem", mBuildingID);

                });
            }
        }
    }
    private void UpdateChrStatus(int buildingID, int chrID)
    {
        if (mBuildingData.ID == buildingID)
        {
            // chrID must have a row in the current list; the dictionary indexer throws
            // KeyNotFoundException otherwise.
            mChrStatusTextMap[chrID].text = CharacterModel.Instance.GetDispatchingNameByChrID(chrID);
        }
    }
    private void OnDispatchChrBtnClick()
    {
        System.Action<List<int>> callback = (chrIDList) =>
        {
            // Selected characters are scheduled only while the building is under construction; otherwise
            // the selection is dropped.
            if (mBuildingData.BuildStatus == (int)CityBuildStatus.Building)
            {
                for (int i = 0; i < chrIDList.Count; i++)
                {
                    var chrID = chrIDList[i];
                    BuildingModel.Instance.ScheduleConstruction(mBuildingID, chrID);
                }
                UpdateChrList(mBuildingID);
                EventDispatcher.Broadcast("Building.UpdateBuildingItem", mBuildingID);
            }
        };
        // Returns an empty string for a selectable character, otherwise the localized ban-work
        // text.
        System.Func<int, string> interactable = (chrID) =>
        {
            var chr = CharacterModel.Instance.GetChrByID(chrID);
            return !chr.CanWork(10) ? Singleton<LocalizationManager>.Instance.GetText(ConstText.BanWork) : string.Empty;
        };
        // Characters that can work sort first, then by ascending ID: bool true compares greater
        // than false and the result is negated, so if 7 can work and 3 cannot, 7 comes first; if
        // both can, 3 comes first.
        System.Comparison<int> sort = (chrID1, chrID2) =>
        {
            var chr1 = CharacterModel.Instance.GetChrByID(chrID1);
            var chr2 = CharacterModel.Instance.GetChrByID(chrID2);

            var status1 = chr1.CanWork(10);
            var status2 = chr2.CanWork(10);
            if (status1 == status2)
            {
                return chrID1.CompareTo(chrID2);
            }
            return -status1.CompareTo(status2);
        };
        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, int.MaxValue, callback, interactable, sort, true);
    }
    private void OnFinishBuilding(int buildingID)
    {
        // Closes this panel before opening the building's finished-state UI for the same ID.
        if (buildingID == mBuildingID)
        {
            UIManager.Instance.CloseUnique(PanelEnum.BuildingConstruction);
            BuildingModel.Instance.OpenBuildingUI(buildingID);
        }
    }

    private void OnAddBuilding(int buildingID)
    {
        // A newly added building with this ID opens character selection at once.
        if (buildingID == mBuildingID)
        {
            OnDispatchChrBtnClick();
        }
    }
    private void OnCancelBtnClick()
    {
        // Order: removal is broadcast, construction is cancelled in the model, then the panel
        // closes.
        EventDispatcher.Broadcast("Building.RemoveBuilding", mBuildingID);
        BuildingModel.Instance.CancelConstruct(mBuildingID);
        UIManager.Instance.CloseUnique(PanelEnum.BuildingConstruction);
    }
    private void OnCloseBtn()
    {
        UIManager.Instance.Close(PanelID);
    }
}
