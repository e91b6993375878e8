/*
 * Dropdown picker for an alliance. Show takes the current alliance ID and a callback, lists a
 * fixed none entry with ID 0 followed by every alliance in AllianceInfoMap, and preselects the
 * current alliance. OK passes the ID at the selected index to the callback and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class PanelSelectAlliance : PanelBase
{
    private Dropdown mDropdown;
    private Action<int> mCallback;
    private List<int> mAllianceIDList = new List<int>();
    
    public override void Init(params object[] args)
    {
        mDropdown = mContainer["Dropdown"].Dropdown;
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {
        
    }

    public override void Show(params object[] args)
    {
        int allianceID = (int)args[0];
        mCallback = (Action<int>)args[1];

        mDropdown.ClearOptions();
        int dropdownValue = 0;

        // mAllianceIDList mirrors the option order, starting with 0 for the none entry; Show only
        // appends to it, so Hide has to clear it before the next Show.
        mAllianceIDList.Add(0);
                
        Dropdown.OptionData option0 = new Dropdown.OptionData("无");
        mDropdown.options.Add(option0);
        
        foreach (var alliance in AllianceModel.Instance.mGameData.AllianceInfoMap.Values)
        {
            mAllianceIDList.Add(alliance.ID);
            option0 = new Dropdown.OptionData(Singleton<LocalizationManager>.Instance.GetText(alliance.NameID));
            mDropdown.options.Add(option0);
            // An ID not found in the map, including 0, leaves the none entry selected.
            if (allianceID == alliance.ID)
                dropdownValue = mAllianceIDList.Count - 1;
        }

        mDropdown.value = dropdownValue;
        mDropdown.RefreshShownValue();
    }

    public override void Refresh(params object[] args)
    {
        
    }

    public override void Hide()
    {
        mAllianceIDList.Clear();
    }
    
    public void OnCloseBtn()
    {
        UIManager.Instance.Close(this);
    }

    public void OnOKBtn()
    {
        mCallback(mAllianceIDList[mDropdown.value]);
        UIManager.Instance.Close(this);
    }
}
