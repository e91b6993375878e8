/*
 * Drives a building detail panel: Init builds tab toggles that switch the content area and
 * remember the chosen tab per building, then shows title, summary and, for damaged buildings,
 * durability and a repair button. A durability event keeps the text current and closes the panel
 * at zero. Repair cost depends on missing durability and school level, and repair waits for
 * confirmation. UnInit must follow Init.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using Custom;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class PanelBuildingRoot : MonoBehaviour
{
    TransformContainer mContainer;
    int mBuildingID;
    int PanelID;
    ItemList mToggleList;

    BuildingData mBuildingData;
    BuildingInfo buildingInfo;

    TextMeshProUGUI DurabilityText;

    /// <summary>
    /// Pooled scratch map of material ID to repair amount, rebuilt on each repair click and read
    /// later by the confirm action.
    /// </summary>
    Dictionary<string, int> MaterialMap;

    public void Init(PanelBase panelBase, int buildingID, string[] ContentRootNames, string[] ContentRootTransNames)
    {
        PanelID = panelBase.PanelID;
        mBuildingID = buildingID;
        mContainer = panelBase.Container;
        mBuildingData = BuildingModel.Instance.GetBuildingDataByID(mBuildingID);

        mToggleList = mContainer[UIElement.ToggleRoot].ItemList;
        mToggleList.Init();
        mToggleList.Clear();

        for (int i = 0; i < ContentRootNames.Length; ++i)
        {
            // Copies the loop index so each toggle callback keeps its own tab index instead of the
            // single shared loop variable.
            int idx = i;
            Transform trans = mToggleList.InstantiateItem();
            TransformContainer container = mContainer[trans];
            container["Name"].TextMeshProUGUI.text = ContentRootNames[i];
            container.SetCustomToggleOnValueChanged(isOn =>
            {
                if (isOn)
                {
                    mContainer[UIElement.ContentRoot].Switch(ContentRootTransNames[idx]);
                    BuildingModel.Instance.SetBuildingSelectedToggleIdx(mBuildingID, idx);
                }
            });
        }

        // Restores the tab saved for this building; turning it on runs the callback above, which
        // switches the content. If no item exists at that index, no tab is selected.
        int toggleIdx = BuildingModel.Instance.GetBuildingSelectedToggleIdx(mBuildingID);
        Transform toggleTrans = mToggleList.GetItem(toggleIdx);
        if (toggleTrans != null) mContainer[toggleTrans].CustomToggle.isOn = true;

        buildingInfo = BuildingModel.Instance.GetBuildingInfoByID(mBuildingData.InfoID);
        mContainer[UIElement.Title].TextMeshProUGUI.text = LocalizationManager.Instance.GetText(buildingInfo.NameID);

        DurabilityText = mContainer[UIElement.Durability].TextMeshProUGUI;
        if (buildingInfo.Damaged)
        {
            mContainer[UIElement.DurabilityLabel].Active = true;
            mContainer[UIElement.Durability].Active = true;
            mContainer[UIElement.FixBtn].Active = true;

            UpdateDurability();
            // Subscribed only for damaged buildings, while UnInit removes it in either case.
            EventDispatcher.AddListener<int, int>("Building.UpdateDurability", OnUpdateDurability);
        }
        else
        {
            mContainer[UIElement.DurabilityLabel].Active = false;
            mContainer[UIElement.Durability].Active = false;
            mContainer[UIElement.FixBtn].Active = false;
        }

        mContainer[UIElement.Summary].TextMeshProUGUI.text = LocalizationManager.Instance.GetText(buildingInfo.SummaryID);

        mContainer[UIElement.FixBtn].SetButtonOnClick(OnFixBtn);
        mContainer["PanelBuildingRoot/bg/CloseBtn"].SetButtonOnClick(OnCloseBtn);

        MaterialMap = DictionaryPool<string, int>.Get();
    }

    public void UnInit()
    {
        EventDispatcher.RemoveListener<int, int>("Building.UpdateDurability", OnUpdateDurability);
        DictionaryPool<string, int>.Recycle(MaterialMap);
    }

    void OnUpdateDurability(int buildingID, int durability)
    {
        // The event is raised for every building, so updates for other IDs are ignored.
        if (mBuildingID != buildingID) return;

        UpdateDurability();

        // At zero durability the panel closes itself through its parent transform's instance ID.
        if (durability == 0) UIManager.Instance.Close(transform.parent.GetInstanceID());
    }

    void UpdateDurability()
    {
        // Zero shows a red status text; any other value is shown as a percentage.
        if (mBuildingData.Durability == 0)
            DurabilityText.text = "<color=red>已损坏</color>";
        else
            DurabilityText.SetText("{0}%", mBuildingData.Durability);
    }

    void OnFixBtn()
    {
        // Full durability needs no repair: a system record is added and no prompt appears.
        if (mBuildingData.Durability >= 100)
        {
            string notifyText = LocalizationManager.Instance.GetText(ConstText.NoNeedFix);
            RecordModel.Instance.AddRecord(RecordType.System, notifyText);
            return;
        }

        MaterialMap.Clear();
        StringBuilder itemText = Util.GetStringBuilder();

        // Example: durability 40 and school level 2 give broken 0.6 and fract 1.2 × 0.6 = 0.72,
        // halved to 0.36; a material listed as 10 then costs ceil(3.6) = 4.
        float broken = (100 - mBuildingData.Durability) * 0.01f;
        int cnt = 0;
        int schoolLv = SchoolModel.Instance.GetSchoolLevel();
        float fract = (schoolLv * 0.1f + 1) * broken;
        if (broken > 0) fract = fract / 2;
        foreach (var item in buildingInfo.MaterialMap)
        {
            int fix = Mathf.CeilToInt(item.Value * fract);
            MaterialMap.Add(item.Key, fix);
            ItemInfo itemInfo = ItemModel.Instance.GetItemInfoByID(item.Key);
            itemText.Append(itemInfo.GetName()).Append("×").Append(fix.ToString());
            // Adds a separator after every entry except the last.
            if (cnt != buildingInfo.MaterialMap.Count - 1) itemText.Append("、");
            ++cnt;
        }

        // The action reads MaterialMap only when the prompt is confirmed, so a later click that
        // refills the map changes what is passed.
        System.Action action = () =>
        {
            BuildingModel.Instance.FixBuild(mBuildingData, MaterialMap);
        };

        string content = LocalizationManager.Instance.Format(ConstText.FixCost, itemText.ToString());
        EventDispatcher.Broadcast("Prompt.ShowPrompt", (string)null, content, action, true);
        Util.RecycleStringBuiler(itemText);
    }

    void OnCloseBtn()
    {
        UIManager.Instance.Close(PanelID);
    }
}
