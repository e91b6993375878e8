/*
 * Edits the intruder list of an AllianceInfo in place, showing each IntruderInfo as a row with
 * wealth and level fields and a nested list of character IDs. Show takes the alliance and a
 * completion Action, then ShowIntruderList builds every row from that data. Adding a level, adding
 * characters and removing a character each change the IntruderInfo objects directly and then
 * rebuild the whole list, so after those edits the rows are redrawn from the model. OK invokes the
 * callback and closes the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelEditorAllianceIntruder : PanelBase
{
    private ItemList mIntruderItemList;
    private AllianceInfo mAllianceInfo;
    /// <summary>
    /// Filled only by OnEditBtn, where each key holds one character ID; Hide clears it.
    /// </summary>
    private Dictionary<string, string> mDataMap;
    private Action mCallback;
    /// <summary>
    /// Wires the buttons once; the rows are built later, on each Show.
    /// </summary>
    public override void Init(params object[] args)
    {
        mDataMap = new Dictionary<string, string>();
        mIntruderItemList = mContainer["IntruderList"].ItemList;
        mIntruderItemList.Init();
        mContainer["AddLevelBtn"].SetButtonOnClick(OnAddLevelBtn);
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);

    }
    public override void UnInit()
    {

    }
    public override void Show(params object[] args)
    {
        // args[0] must be the AllianceInfo being edited and args[1] the Action run on OK; because
        // of the `as` casts, a wrong type leaves the field null.
        mAllianceInfo = args[0] as AllianceInfo;
        mCallback = args[1] as Action;
        ShowIntruderList();
    }
    public override void Refresh(params object[] args)
    {

    }
    public override void Hide()
    {
        mDataMap.Clear();
        mCallback = null;
        mAllianceInfo = null;
    }
    private void ShowIntruderList()
    {
        // Clears all rows first, so calling this again after any edit rebuilds the list instead of
        // appending to it.
        mIntruderItemList.Clear();
        for (int i = 0; i < mAllianceInfo.IntruderList.Count; i++)
        {
            IntruderInfo intruderInfo = mAllianceInfo.IntruderList[i];
            TransformContainer tc = mContainer[mIntruderItemList.InstantiateItem()];
            ItemList chrItemList = tc["ChrItemList"].ItemList;
            chrItemList.Init();
            tc["WealthInputField"].InputField.text = intruderInfo.Wealth.ToString();
            // A failed parse is ignored, so the model keeps its previous wealth while the field
            // still shows the typed text.
            tc["WealthInputField"].SetInputFieldOnEndEdit((string content) =>
            {
                int value;
                if (int.TryParse(content, out value))
                {
                    intruderInfo.Wealth = value;
                }
            });
            tc["LevelInputField"].InputField.text = intruderInfo.Level.ToString();
            tc["LevelInputField"].SetInputFieldOnEndEdit((string content) =>
            {
                int value;
                if (int.TryParse(content, out value))
                {
                    intruderInfo.Level = value;
                }
            });
            for (int j = 0; j < intruderInfo.ChrInfoIDList.Count; j++)
            {
                // j is copied so each remove button keeps its own index; without the copy every
                // closure would see the loop variable's final value.
                int chrIdx = j;
                string chrInfoID = intruderInfo.ChrInfoIDList[j];
                CharacterInfo chrInfo = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrInfoByID(chrInfoID);
                Transform trans = chrItemList.InstantiateItem();
                TransformContainer ctc = mContainer[trans];
                ctc["ChrInfoIDText"].Text.text = chrInfoID;
                ctc["ChrInfoNameText"].Text.text = chrInfo.GetName();
                ctc["RemoveChrBtn"].SetButtonOnClick(delegate
                {
                    // RemoveAt shifts the later entries down, and the immediate rebuild gives
                    // every remaining button its new index.
                    intruderInfo.ChrInfoIDList.RemoveAt(chrIdx);
                    ShowIntruderList();
                });
            }
            tc["AddChrBtn"].SetButtonOnClick(delegate
            {
                Action<List<string>> selectCallback = delegate (List<string> chrInfoIDList)
                {
                    foreach (string chrInfoID in chrInfoIDList)
                    {
                        // Selected IDs are appended in order, with no check for IDs already in the
                        // list.
                        intruderInfo.ChrInfoIDList.Add(chrInfoID);
                    }
                    ShowIntruderList();
                };
                SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectCharacterInfo, selectCallback, int.MaxValue);
            });
        }
    }
    private void OnEditBtn(string key)
    {
        Action<List<string>> selectCallback = delegate(List<string> chrInfoIDList)
        {
            foreach (string chrInfoID in chrInfoIDList)
            {
                // Each selected ID overwrites the same key, so only the last ID in the list
                // remains.
                mDataMap[key] = chrInfoID;
            }
            ShowIntruderList();
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectCharacterInfo, selectCallback, int.MaxValue);
    }
    private void OnAddLevelBtn()
    {
        // A new intruder starts with wealth 0, level 0 and no characters, and appears as the last
        // row.
        IntruderInfo intruderInfo = new IntruderInfo()
        {
            Wealth = 0,
            Level = 0,
            ChrInfoIDList = new List<string>()
        };
        mAllianceInfo.IntruderList.Add(intruderInfo);
        ShowIntruderList();
    }
    private void OnOKBtn()
    {
        // The edits were already written into the AllianceInfo, so the callback only signals that
        // editing finished.
        mCallback();
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }
}
