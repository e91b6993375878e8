/*
 * Lists every building kind sorted by SortID, each row showing its localized name and a cost line
 * of money followed by each material with its count. A click asks BuildingModel for a refusal
 * reason; if one comes back it is shown in a prompt and nothing changes. Otherwise the money and
 * materials are taken, the building is added, the panel closes and Building.AddBuilding is
 * broadcast with the new building's ID.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The build menu: every building info with its cost. A pick that BuildingInfo's rules refuse
/// shows the reason; otherwise it is paid for and its construction site laid out.
/// </summary>
public class PanelCityBuildSelect : PanelBase
{
    private ItemList mBuildingList;

    public override void Init(params object[] args)
    {
        mBuildingList = mContainer["BuildingList"].ItemList;
        mBuildingList.Init();
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mBuildingList.Clear(true);
        var infoList = new List<BuildingInfo>(BuildingModel.Instance.mGameData.BuildingInfoMap.Values);
        infoList.Sort((a, b) => a.SortID.CompareTo(b.SortID));
        foreach (var info in infoList)
        {
            // The row's click handler captures this ID rather than the info object.
            int infoID = info.ID;
            var cost = new StringBuilder(ItemModel.Instance.GetMoneyText(info.Cost));
            foreach (var pair in info.MaterialMap)
            {
                // Each material appends 、name×count after the money text, in MaterialMap order.
                cost.Append("、").Append(ItemModel.Instance.GetItemInfoByID(pair.Key).GetName()).Append("×").Append(pair.Value);
            }
            var ui = mContainer[mBuildingList.InstantiateItem()];
            ui["Name"].TextMeshProUGUI.text = LocalizationManager.Instance.GetText(info.NameID);
            ui["Cost"].TextMeshProUGUI.text = cost.ToString();
            ui.SetButtonOnClick(() => OnBuildingClick(infoID));
        }
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
    }

    public void OnBuildingClick(int infoID)
    {
        string reason = BuildingModel.Instance.GetBuildRefusal(infoID);
        if (reason != null)
        {
            EventDispatcher.Broadcast<string, string, Action, bool>("Prompt.ShowPrompt", null, reason, null, false);
            return;
        }
        var info = BuildingModel.Instance.GetBuildingInfoByID(infoID);
        // Payment happens only after GetBuildRefusal returned null; this method makes no check of
        // its own on money or materials.
        ItemModel.Instance.AddMoney(-info.Cost);
        foreach (var pair in info.MaterialMap)
        {
            ItemModel.Instance.ConsumeInventoryItemByInfoID(pair.Key, pair.Value);
        }
        var data = BuildingModel.Instance.AddBuilding(infoID);
        // Closed before the broadcast, so listeners run with the menu already gone.
        UIManager.Instance.CloseUnique(PanelEnum.CityBuildSelect);
        EventDispatcher.Broadcast("Building.AddBuilding", data.ID);
    }

    private void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.CityBuildSelect);
    }
}
