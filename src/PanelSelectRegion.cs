/*
 * Lets the user pick a map location from a dropdown and then a region within it, reporting the
 * location key, region ID and toggle state through a callback. Show fills the dropdown from all
 * map data and keeps a parallel list of map keys, so a dropdown index maps to a key, then selects
 * the given location. Selecting a location gathers that map's regions, sorts them and drives a
 * dynamic list whose items InitRegionItem fills on demand. Clicking a region, New or Empty invokes
 * the callback with the current location and closes the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class PanelSelectRegion : PanelBase
{
    private ItemList mRegionList;
    /// <summary>
    /// Arguments are the location key, the region ID (empty for New, "Empty" for Empty) and the
    /// auto-exit toggle state.
    /// </summary>
    private Action<string, string, bool> mCallback;
    private string mLocationID;
    private List<RegionInfo> mRegionDataList;
    private Dropdown mDropdown;

    /// <summary>
    /// Pooled list taken in Show and recycled in Hide; entry i is the map key for dropdown option
    /// i.
    /// </summary>
    private List<string> mLocationList;

    public override void Init(params object[] args)
    {
        mRegionList = mContainer["RegionList"].ItemList;
        mRegionList.Init();
        mRegionDataList = new List<RegionInfo>();
        mDropdown = mContainer["Dropdown"].Dropdown;
        mDropdown.ClearOptions();
        mDropdown.onValueChanged.AddListener(OnSelectLocation);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
        mContainer["NewBtn"].SetButtonOnClick(OnNewBtnClick);
        mContainer["EmptyBtn"].SetButtonOnClick(OnEmptyBtnClick);
        mContainer["Toggle"].SetToggleOnValueChanged(OnSelectToggle);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        // args[0] must be the location key string and args[1] an Action<string,string,bool>.
        mLocationID = (string)args[0];
        mCallback = (Action<string, string, bool>)args[1];

        mLocationList = ListPool<string>.Get();
        Dictionary<string, MapInfo> mapInfos = SingletonMonoBehaviour<MapModel>.Instance.GetAllMapDatas();
        int optionsIndex = 0;
        foreach (var mapInfo in mapInfos)
        {
            string Key = mapInfo.Key;
            string ValueName = mapInfo.Value.GetName();

            // Existing dropdown options are overwritten in place and new ones appended; options
            // beyond the current map count are removed after the loop.
            if (optionsIndex < mDropdown.options.Count)
            {
                mDropdown.options[optionsIndex].text = Key + " - " + ValueName;
            }
            else
            {
                Dropdown.OptionData optionData = new Dropdown.OptionData(Key + " - " + ValueName);
                mDropdown.options.Add(optionData);
            }

            mLocationList.Add(Key);
            optionsIndex++;
        }
        if (mDropdown.options.Count > optionsIndex)
        {
            mDropdown.options.RemoveRange(optionsIndex, mDropdown.options.Count - optionsIndex);
        }
        int selectValue = mLocationList.IndexOf(mLocationID);
        // Assigning the value the dropdown already holds raises no change event, so the handler is
        // called directly to make sure the regions still load.
        if (mDropdown.value == selectValue)
        {
            OnSelectLocation(selectValue);
        }
        else
        {
            mDropdown.value = selectValue;
        }
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        mCallback = null;
        ListPool<string>.Recycle(mLocationList);
    }

    /// <summary>
    /// Mirrors the toggle and starts true; it is passed as the callback's third argument.
    /// </summary>
    private bool isAutoSetExit = true;
    public void OnSelectToggle(bool isOn)
    {
        isAutoSetExit = isOn;
    }

    public void OnSelectLocation(int value)
    {
        mRegionDataList.Clear();
        string locationName = mLocationList[value];
        {
            var dict = SingletonMonoBehaviour<MapModel>.Instance.mMapDataDict[locationName].RegionDataDict;
            foreach (var pair in dict)
            {
                mRegionDataList.Add(pair.Value);
            }
        }
        // Numeric IDs sort first, in numeric order, then the others in string order: "10", "A",
        // "2" become 2, 10, A.
        mRegionDataList.Sort((RegionInfo info1, RegionInfo info2) =>
        {
            bool isInt1 = int.TryParse(info1.ID, out int ID1);
            bool isInt2 = int.TryParse(info2.ID, out int ID2);
            if (isInt1 && isInt2)
            {
                return ID1.CompareTo(ID2);
            }
            else if (isInt1)
            {
                return -1;
            }
            else if (isInt2)
            {
                return 1;
            }
            else
            {
                return info1.ID.CompareTo(info2.ID);
            }
        });
        // The item builder is registered before the count is set, because setting the count makes
        // the list request items.
        mRegionList.Init(InitRegionItem);
        mRegionList.SetDynamicTotalCount(mRegionDataList.Count);
    }

    public void InitRegionItem(UnityEngine.Transform trans, int index)
    {
        // Items are not filled while the panel is closed.
        if (!isOpen)
        {
            return;
        }
        var regionInfo = mRegionDataList[index];
        TransformContainer container = mContainer[trans];

        container["Name"].Text.text = string.Format("{0}-{1}", regionInfo.ID, regionInfo.GetName());
        container.SetButtonOnClick(() =>
        {
            // The location is read from the dropdown when the click happens, not when the item is
            // built.
            mCallback(mLocationList[mDropdown.value], regionInfo.ID, isAutoSetExit);
            SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.SelectRegion);
        });
    }



    public void OnCloseBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.SelectRegion);
    }

    public void OnNewBtnClick()
    {
        // An empty region ID is passed for New.
        mCallback(mLocationList[mDropdown.value], string.Empty, isAutoSetExit);
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.SelectRegion);
    }

    public void OnEmptyBtnClick()
    {
        mCallback(mLocationList[mDropdown.value], "Empty", isAutoSetExit);
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.SelectRegion);
    }
}
