/*
 * A save and load panel that lists the user's save slots. Show reads an ArchieveType from args[0]
 * and builds one row per slot, each with a save or a load click handler. It also raises counters
 * that lock the game-speed and map-move hotkeys and stop time, and Hide lowers the same counters.
 * Saving over a slot asks for confirmation, while a new save uses the next index after the list.
 * Loading closes all UI, then broadcasts the load and starts the game.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Events;

public class PanelArchieve : PanelBase
{
    private ItemList DataList;

    public override void Init(params object[] args)
    {
        DataList = mContainer["DataList"].ItemList;
        DataList.Init(null);
        mContainer["NewBtn"].SetButtonOnClick(OnNewBtn);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
    }

    public override void UnInit()
    {

    }

    public override void Show(params object[] args)
    {
        ArchieveType archieveType = (ArchieveType)args[0];
        ShowDataList(archieveType);
        // These are counters, so each increment here is undone by exactly one decrement in Hide.
        GameTempValue.GameSpeedHotKeyLock++;
        GameTempValue.MapMoveHotKeyLock++;
        TimeModel.Instance.TimeStop++;
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        GameTempValue.GameSpeedHotKeyLock--;
        GameTempValue.MapMoveHotKeyLock--;
        TimeModel.Instance.TimeStop--;
    }

    private void ShowDataList(ArchieveType archieveType)
    {
        DataList.Clear(true);
        // Save mode shows the New button for an extra slot; load mode hides it.
        if (archieveType == ArchieveType.Save)
        {
            mContainer["Title"].TextMeshProUGUI.text = "存档";
            mContainer["NewBtn"].Active = true;
        }
        else
        {
            mContainer["Title"].TextMeshProUGUI.text = "读档";
            mContainer["NewBtn"].Active = false;
        }
        List<ArchieveData> userSaveDataList = ArchieveModel.Instance.mUserData.SaveDataList;
        for (int i = 0; i < userSaveDataList.Count; i++)
        {
            // The index is copied on each pass so every click closure keeps its own slot number
            // instead of sharing the loop variable.
            var index = i;
            var data = userSaveDataList[i];

            var ui = mContainer[DataList.InstantiateItem()];
            using (Zstring.Block())
            {
                ui["School"].TextMeshProUGUI.SetText(Zstring.Format("{0}-{1}", data.SchoolName, data.LeaderName));
                ui["GameTime"].TextMeshProUGUI.text = data.GameTime;
                // Slots are numbered from 1 in Chinese numerals, so index 0 is shown as slot one.
                var chineseNumber = Singleton<LocalizationManager>.Instance.GetChineseNumber(i + 1);
                ui["Name"].TextMeshProUGUI.SetText(Zstring.Format("存档{0}", chineseNumber));
                ui["SaveTime"].TextMeshProUGUI.text = userSaveDataList[i].SaveTime;
            }
            if (archieveType == ArchieveType.Save)
            {
                ui.SetButtonOnClick(() =>
                {
                    OnSaveBtn(index);
                });
            }
            else
            {
                ui.SetButtonOnClick(() =>
                {
                    OnLoadBtn(index);
                });
            }
        }
    }

    public void OnLoadBtn(int index)
    {
        // The order matters: the UI is closed first, then the load event is broadcast, then the
        // game is started.
        UIManager.Instance.CloseAll();
        EventDispatcher.Broadcast<int>("LoadUserData", index);
        GlobalManager.Instance.StartGame();
    }

    public void OnSaveBtn(int index)
    {
        Action action = () =>
        {
            EventDispatcher.Broadcast<int>("SaveGame", index);
            UIManager.Instance.CloseUnique(PanelEnum.Archieve);
        };
        // The overwrite goes ahead only if the player accepts the prompt, whose action saves and
        // then closes this panel.
        EventDispatcher.Broadcast<string, string, Action, bool>("Prompt.ShowPrompt", null, "确定覆盖该存档吗？", action, true);
    }

    public void OnNewBtn()
    {
        // The new save's index equals the current count, so three slots numbered 0 to 2 give index
        // 3.
        EventDispatcher.Broadcast<int>("SaveGame", ArchieveModel.Instance.mUserData.SaveDataList.Count);
        UIManager.Instance.CloseUnique(PanelEnum.Archieve);
    }

    public void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.Archieve);
    }
}
