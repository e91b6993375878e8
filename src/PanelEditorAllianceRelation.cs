/*
 * Edits the relation level between one alliance and each alliance in its RelationMap. Each
 * dropdown template is filled from AllianceRelationLevel, and mEnumValueList records the enum
 * value behind each option index. ShowRelationList adds one row per map entry and records that
 * row's alliance ID in mAllianceIDList in the same order. Nothing is written until OK, which reads
 * each row's dropdown, stores the chosen level in both alliances' maps and invokes the callback;
 * Close leaves both maps unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelEditorAllianceRelation : PanelBase
{
    /// <summary>
    /// Maps a dropdown option index back to its enum value, following the order in which the
    /// options were added.
    /// </summary>
    private List<AllianceRelationLevel> mEnumValueList = new List<AllianceRelationLevel>();
    /// <summary>
    /// Holds the alliance ID of row i, parallel to the list's items; Hide clears it so the next
    /// Show starts empty.
    /// </summary>
    private List<int> mAllianceIDList = new List<int>();
    private Action mCallback;
    private AllianceInfo mAllianceInfo;
    private ItemList mRelationList;
    public override void Init(params object[] args)
    {
        mRelationList = mContainer["RelationList"].ItemList;
        mRelationList.onTemplateInit.AddListener(OnTemplateInit);
        mRelationList.Init();
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }
    public override void UnInit()
    {

    }
    public override void Show(params object[] args)
    {
        mAllianceInfo = args[0] as AllianceInfo;
        mCallback = args[1] as Action;
        ShowRelationList();
    }
    public override void Refresh(params object[] args)
    {

    }
    public override void Hide()
    {
        mAllianceIDList.Clear();
        mCallback = null;
        mAllianceInfo = null;
    }
    private void OnTemplateInit(Transform trans)
    {
        Dropdown dropdown = mContainer[trans]["Dropdown"].Dropdown;
        dropdown.ClearOptions();
        foreach (AllianceRelationLevel value in Enum.GetValues(typeof(AllianceRelationLevel)))
        {
            dropdown.options.Add(new Dropdown.OptionData(value.ToChinese()));
            mEnumValueList.Add(value);
        }
    }
    private void ShowRelationList()
    {
        mRelationList.Clear();
        foreach (KeyValuePair<int, AllianceRelationLevel> pair in mAllianceInfo.RelationMap)
        {
            TransformContainer tc = mContainer[mRelationList.InstantiateItem()];
            AllianceInfo otherAlliance = SingletonMonoBehaviour<AllianceModel>.Instance.GetAllianceInfo(pair.Key);
            tc["Alliance"].Text.text = Singleton<LocalizationManager>.Instance.GetText(otherAlliance.NameID);
            // IndexOf turns the stored enum value into an option index; a level that was added
            // third selects option 2.
            tc["Dropdown"].Dropdown.value = mEnumValueList.IndexOf(pair.Value);
            mAllianceIDList.Add(pair.Key);
        }
    }
    private void OnOKBtn()
    {
        for (int i = 0; i < mAllianceIDList.Count; i++)
        {
            // Row i is matched to mAllianceIDList[i] purely by position, since both were filled in
            // the same loop.
            AllianceRelationLevel value = mEnumValueList[mContainer[mRelationList.GetItem(i)]["Dropdown"].Dropdown.value];
            // Writes both directions so the two alliances agree: if row 0 is alliance 7 set to
            // option 2, this alliance's entry for 7 and alliance 7's entry for this alliance's ID
            // both get mEnumValueList[2].
            mAllianceInfo.RelationMap[mAllianceIDList[i]] = value;
            AllianceInfo otherAlliance = SingletonMonoBehaviour<AllianceModel>.Instance.GetAllianceInfo(mAllianceIDList[i]);
            otherAlliance.RelationMap[mAllianceInfo.ID] = value;
        }
        mCallback();
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }
    private void OnCloseBtn()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }
}
