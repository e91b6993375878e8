/*
 * A panel listing the random quests that an informed map entity can tell about. Show stores the
 * entity from args[0], builds the list and subscribes to quest-list changes; Hide unsubscribes, so
 * the list is rebuilt only while the panel is open. Each row is for a quest with the Ask attribute
 * and at least one entity, and it names the first entity. Clicking a row posts a message to the
 * map, asks RandomQuestModel to show the ask description and closes the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class PanelAskRandomQuest : PanelBase
{
    private static class UIs
    {
        public const string RandomQuestList = "RandomQuestList";
    }

    private ItemList mRandomQuestList;
    private MapEntityData mWellInformedEntity;

    public override void Init(params object[] args)
    {
        mRandomQuestList = mContainer[UIs.RandomQuestList].ItemList;
        mRandomQuestList.Init(null);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
    }

    public override void Show(params object[] args)
    {
        mWellInformedEntity = args[0] as MapEntityData;
        UpdateRandomQuestList();
        EventDispatcher.AddListener("RandomQuest.QuestListChanged", UpdateRandomQuestList);
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener("RandomQuest.QuestListChanged", UpdateRandomQuestList);
    }

    public override void UnInit()
    {
    }

    private void UpdateRandomQuestList()
    {
        mRandomQuestList.Clear(true);
        var map = RandomQuestModel.Instance.GetAllQuestDataMap();
        foreach (var kv in map)
        {
            int questID = kv.Key;
            RandomQuestData questData = kv.Value;
            var questInfo = RandomQuestModel.Instance.GetQuestInfo(questData.InfoID);
            // Quests without the Ask attribute or without entities are skipped. A first entity
            // that cannot be found produces no row either.
            if (questInfo.CheckAttributes(RandomQuestAttribute.Ask) && questData.EntityIDList.Count > 0)
            {
                var targetEntityID = questData.EntityIDList[0];
                var targetEntity = MapEntityModel.Instance.GetEntityData(targetEntityID);
                if (targetEntity != null)
                {
                    Transform trans = mRandomQuestList.InstantiateItem();
                    TransformContainer ui = mContainer[trans];
                    ui["AskBtnText"].TextMeshProUGUI.text = Singleton<LocalizationManager>.Instance.Format(ConstText.AskRandomQuestBtnDesc, targetEntity.GetName());
                    ui.SetButtonOnClick(() =>
                    {
                        // The click handler uses the targetEntity and questData captured for its
                        // own row.
                        var desc = Singleton<LocalizationManager>.Instance.Format(ConstText.AskDesc, mWellInformedEntity.GetName(), targetEntity.GetName());
                        EventDispatcher.Broadcast("Map.AddMessage", string.Empty, desc);
                        RandomQuestModel.Instance.ShowAskDesc(mWellInformedEntity, questData);
                        OnCloseBtnClick();
                    });
                }
            }
        }
    }

    private void OnCloseBtnClick()
    {
        UIManager.Instance.CloseUnique(PanelEnum.AskRandomQuest);
    }
}
