/*
 * Two-level picker for a map and one of its regions. Show takes the current map ID, the region ID
 * and a result callback. InitDropdown lists every map from MapModel, selects the current one and
 * fills the region dropdown through OnSelectLocation, which runs again whenever the map selection
 * changes. mLocationList and mRegionIDList hold IDs in the same order as the dropdown options, and
 * OK maps the two selected indices back to IDs for the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class PanelSelectAllRegion : PanelBase
{
    private Dropdown mLocationDropdown;
    private Dropdown mRegionDropdown;

    private string mLocation;
    private string mRegionID;

    private Action<string, string> mCallback;

    private List<string> mRegionIDList;

    private List<string> mLocationList;
    
    public override void Init(params object[] args)
    {
        mLocationList = new List<string>();
        mRegionIDList = new List<string>();

        mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);

        mLocationDropdown = mContainer["LocationDropdown"].Dropdown;
        mRegionDropdown = mContainer["RegionDropdown"].Dropdown;

    }

    public override void UnInit()
    {
        
    }

    public override void Show(params object[] args)
    {
        mLocation = (string)args[0];
        mRegionID = (string)args[1];
        mCallback = (Action<string, string>)args[2];

        InitDropdown();
    }

    public override void Refresh(params object[] args)
    {
        
    }

    public override void Hide()
    {
        // InitDropdown appends to mLocationList without clearing it, so clearing here keeps the
        // list indices aligned with the options on the next Show.
        mLocationList.Clear();
        mRegionIDList.Clear();
    }
    
    public void InitDropdown()
    {
        mLocationDropdown.ClearOptions();
        // Listeners are removed before value is set, so the region list is built once by the
        // direct OnSelectLocation call, and only later user changes reach the listener.
        mLocationDropdown.onValueChanged.RemoveAllListeners();
        foreach (var pair in MapModel.Instance.mMapDataDict)
        {
            string mapID = pair.Key;
            Dropdown.OptionData option = new Dropdown.OptionData(pair.Value.GetName());
            mLocationDropdown.options.Add(option);
            mLocationList.Add(mapID);
        }

        int dropdownValue = mLocationList.IndexOf(mLocation);
        mLocationDropdown.value = dropdownValue;
        OnSelectLocation(dropdownValue);
        mLocationDropdown.onValueChanged.AddListener(OnSelectLocation);
        mLocationDropdown.RefreshShownValue();
    }

    public void OnSelectLocation(int value)
    {
        mRegionDropdown.ClearOptions();
        mRegionIDList.Clear();
        string mapName = mLocationList[value];
        
        foreach (var regionPair in MapModel.Instance.mMapDataDict[mapName].RegionDataDict)
        {
            mRegionIDList.Add(regionPair.Key);
        }

        // Numeric IDs come first in numeric order, then the rest by string comparison. Example:
        // 10, 2, b, a sorts to 2, 10, a, b.
        mRegionIDList.Sort((id1, id2) =>
        {
            bool id1IsNumber = int.TryParse(id1, out int num1);
            bool id2IsNumber = int.TryParse(id2, out int num2);
            if (id1IsNumber && id2IsNumber)
                return num1.CompareTo(num2);
            if (id1IsNumber)
                return -1;
            if (id2IsNumber)
                return 1;
            return id1.CompareTo(id2);
        });

        int regionDropdownValue = 0;

        for (int i = 0; i < mRegionIDList.Count; i++)
        {
            string regionID = mRegionIDList[i];
            RegionInfo region = MapModel.Instance.mMapDataDict[mapName].RegionDataDict[regionID];
            string name = $"{region.ID}-{region.GetName()}";
            mRegionDropdown.options.Add(new Dropdown.OptionData(name));
            // Keeps the previously chosen region selected if this map has it; otherwise the first
            // region is selected.
            if (regionID.Equals(mRegionID))
                regionDropdownValue = i;
        }
        mRegionDropdown.value = (regionDropdownValue);
        mRegionDropdown.RefreshShownValue();
    }

    public void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.SelectAllRegion);
    }

    public void OnOKBtn()
    {
        // Indices map back to IDs through the lists built alongside the options.
        mCallback(mLocationList[mLocationDropdown.value], mRegionIDList[mRegionDropdown.value]);
        UIManager.Instance.CloseUnique(PanelEnum.SelectAllRegion);
    }
}
