/*
 * Edits quests held by QuestModel: a list of quests, and for the selected quest its ID, its
 * localized name and an ordered list of stages. Each stage has a description, a name, an end flag
 * and messages. New stages get a child entry in the quest's language data, keyed by their index; a
 * stage's LanguageData holds its "Desc" text and, in its Map, one entry per message text ID.
 * Selecting a quest row calls OnQuestItem, which sets mCurQuest and rebuilds the stage rows. Stage
 * and message buttons edit the model objects directly and rebuild their rows. Saving writes the
 * current quest, or all quests, through QuestModel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelEditorQuest : PanelBase
{
    /// <summary>
    /// Maps a quest ID to its row in the quest list. It is used to refresh one row's labels and is
    /// rekeyed when an ID changes.
    /// </summary>
    private Dictionary<string, TransformContainer> mQuestUIMap = new Dictionary<string, TransformContainer>();

    private ItemList mQuestList;
    private ItemList TextItemList;

    private QuestInfo mCurQuest;

    public override void Init(params object[] args)
    {
        mQuestList = mContainer["QuestList"].ItemList;
        mQuestList.Init(null);
        TextItemList = mContainer["TextList"].ItemList;
        TextItemList.Init(null);
        mContainer["IDRoot"]["EditBtn"].SetButtonOnClick(OnEditIDBtn);
        mContainer["NameRoot"]["EditBtn"].SetButtonOnClick(OnEditNameBtn);
        mContainer["SaveBtn"].SetButtonOnClick(OnSaveBtn);
        mContainer["SaveAllBtn"].SetButtonOnClick(OnSaveAllBtn);
        // Reloading clears mCurQuest before the rebuild, which then selects the first quest if
        // there is one.
        mContainer["LoadExcelDataBtn"].SetButtonOnClick(() =>
        {
            QuestModel.Instance.LoadExcelData();
            mCurQuest = null;
            UpdateQuestList();
        });

        UpdateQuestList();
    }

    public void OnNewBtn()
    {
        Action<string> callback = delegate(string questID)
        {
            // A row is added only when CreateQuestInfo returns a quest; a null result leaves the
            // list as it was.
            if(QuestModel.Instance.CreateQuestInfo(questID) != null)
            {
                UpdateQuestList();
            }
        };
        UIManager.Instance.OpenUnique(PanelEnum.EditorString, string.Empty, callback);
    }

    public void OnSaveBtn()
    {
        QuestModel.Instance.SaveQuestInfo(mCurQuest.ID);
    }

    public void OnSaveAllBtn()
    {
        QuestModel.Instance.SaveInfo();
    }

    public void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.EditorQuest);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
    }

    public void UpdateQuestList()
    {
        mQuestList.Clear();
        ToggleGroup toggleGroup = mContainer[mQuestList.transform].ToggleGroup;
        // Switch-off is allowed while rows are reset, so every toggle can start off. It is
        // disabled again after the first row is selected, so one quest stays selected.
        toggleGroup.allowSwitchOff = true;
        foreach (var info in QuestModel.Instance.GetAllQuestInfoMap())
        {
            QuestInfo quest = info.Value;

            Transform itemTrans = mQuestList.InstantiateItem(-1, false);
           
            TransformContainer container = mContainer[itemTrans];
            mQuestUIMap[quest.ID] = container;

            UpdateQuestItem(quest.ID);
            // Listeners are removed before isOn is cleared, so clearing it runs no earlier
            // handler; the new listener is attached afterwards.
            container.Toggle.onValueChanged.RemoveAllListeners();
            container.Toggle.isOn = false;
            container.SetToggleOnValueChanged((isOn) => 
            {
                if (isOn)
                {
                    OnQuestItem(quest.ID);
                }
            });

            container.Active = true;
        }
        // Selecting the first row loads it through OnQuestItem, when at least one quest
        // exists.
        var firstTrans = mQuestList.GetItem(0);
        if (firstTrans != null)
        {
            mContainer[firstTrans].Toggle.isOn = true;
        }
        toggleGroup.allowSwitchOff = false;
    }

    private void UpdateQuestItem(string questID)
    {
        var item = GetQuestUI(questID);
        if (item != null)
        {
            var quest = QuestModel.Instance.GetQuestInfo(questID);
            item["IDText"].Text.text = quest.ID;
            item["Name"].Text.text = quest.GetName();
        }
    }

    private TransformContainer GetQuestUI(string questID)
    {
        TransformContainer container;
        mQuestUIMap.TryGetValue(questID, out container);
        return container;
    }

    public void OnQuestItem(string questID)
    {
        QuestInfo quest = QuestModel.Instance.GetQuestInfo(questID);
        mCurQuest = quest;
        mContainer["ID"].Text.text = quest.ID;
        mContainer["NameRoot"]["Name"].Text.text = quest.GetName();
        // The add handler is rebound on every selection. A new stage is appended with EndStage
        // false, and a language child keyed by its index is created: with 3 existing stages, the
        // new one is stage 3 and gets child "3".
        mContainer["AddTextItemBtn"].SetButtonOnClick(() =>
        {
            mCurQuest.QuestStages.Add(new QuestStage()
            {
                EndStage = false,
            });
            string stageIDString = (mCurQuest.QuestStages.Count - 1).ToString();
            mCurQuest.GetLanguageData().ChildMap[stageIDString] = new LanguageData() { ID = stageIDString, Map = new Dictionary<string, string>() };
            UpdateTextItemList();
        });
        UpdateTextItemList();
    }

    private void UpdateTextItemList()
    {
        TextItemList.Clear();

        for (int i = 0; i < mCurQuest.QuestStages.Count; ++i)
        {
            // textIndex is a per-iteration copy of i for the closures below, which also capture
            // this stage and its language data.
            int textIndex = i;
            var questStage = mCurQuest.QuestStages[i];
            var languageData = mCurQuest.GetStageLanguageData(i);
            var containerTrans = TextItemList.InstantiateItem(-1);
            var container = mContainer[containerTrans];
            container["Desc"].TextMeshProUGUI.text = languageData.GetText("Desc");
            container["StageName"].TextMeshProUGUI.text = questStage.Name;
            container["EditDescBtn"].SetButtonOnClick(() =>
            {
                Action<string> callback = (string path) =>
                {
                    container["Desc"].TextMeshProUGUI.text = languageData.GetText("Desc");
                };
                // When Desc reads as empty, an empty Desc is written first. Then the language
                // editor opens on the "Desc" key, and its callback rereads the text into the row.
                if (languageData.GetText("Desc").Length == 0)
                {
                    languageData.SetText("Desc", string.Empty);
                }
                UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, languageData, callback, "Desc");
            });
            container["ClearDescBtn"].SetButtonOnClick(() =>
            {
                languageData.SetText("Desc", string.Empty);
                container["Desc"].TextMeshProUGUI.text = string.Empty;
            });

            container["NameBtn"].SetButtonOnClick(() =>
            {
                Action<string> callback = delegate (string value)
                {
                    questStage.Name = value;
                    container["StageName"].TextMeshProUGUI.text = value;
                };
                UIManager.Instance.OpenUnique(PanelEnum.EditorString, questStage.Name, callback);
            });

            // The handler is attached before isOn is set, so loading the stage's flag writes the
            // same value back to EndStage.
            container["EndToggle"].SetToggleOnValueChanged((isOn) =>
            {
                questStage.EndStage = isOn;
            });
            container["EndToggle"].Toggle.isOn = questStage.EndStage;

            UpdateMessageList(container["MsgList"].ItemList, questStage, languageData);
            container["AddMsgBtn"].SetButtonOnClick(() =>
            {
                // Picks the smallest non-negative number whose string is not yet a key in the
                // stage's Map; with keys "0", "1" and "Desc", the new ID is "2". The ID is stored
                // as its own text, and a message with that TextID is appended, creating
                // MessageList if it is null.
                for (int messageIndex = 0; messageIndex < int.MaxValue; ++messageIndex)
                {
                    string messageID = messageIndex.ToString();
                    if (!languageData.Map.ContainsKey(messageID))
                    {
                        languageData.Map[messageID] = messageID;
                        if (questStage.MessageList == null)
                        {
                            questStage.MessageList = new List<QuestMessage>();
                        }
                        questStage.MessageList.Add(new QuestMessage()
                        {
                            TextID = messageID,
                        });
                        break;
                    }
                }
                UpdateMessageList(container["MsgList"].ItemList, questStage, languageData);
            });

            container["RemoveTextBtn"].SetButtonOnClick(() =>
            {
                // Stage children are keyed by index, so after removing stage k, each later child
                // moves down one key and the last key is dropped. For example, with stages 0 to 3
                // and k=1: child 1 takes child 2, child 2 takes child 3, and "3" is removed. The
                // list is then rebuilt so every row captures its new index.
                mCurQuest.QuestStages.RemoveAt(textIndex);
                for (int stageIndex = textIndex; stageIndex < mCurQuest.QuestStages.Count; ++stageIndex)
                {
                    mCurQuest.GetLanguageData().ChildMap[stageIndex.ToString()] = mCurQuest.GetLanguageData().ChildMap[(stageIndex + 1).ToString()];
                }
                mCurQuest.GetLanguageData().ChildMap.Remove(mCurQuest.QuestStages.Count.ToString());
                UpdateTextItemList();
            });
        }
    }

    private void UpdateMessageList(ItemList msgList, QuestStage questStage, LanguageData languageData)
    {
        msgList.Init(null);
        // A null MessageList means the stage has no messages, so no rows are added.
        if(questStage.MessageList == null)
        {
            return;
        }
        for (int i = 0; i < questStage.MessageList.Count; ++i)
        {
            int index = i;
            var msgTrans = msgList.InstantiateItem();
            var msgContainer = mContainer[msgTrans];
            string textID = questStage.MessageList[i].TextID;
            msgContainer["Msg"].TextMeshProUGUI.text = languageData.GetText(textID);
            msgContainer["MsgBtn"].SetButtonOnClick(() =>
            {
                Action<string> callback = delegate (string newpath)
                {
                    msgContainer["Msg"].TextMeshProUGUI.text = languageData.GetText(textID);
                };
                UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, languageData, callback, textID);
            });
            msgContainer["RemoveBtn"].SetButtonOnClick(() =>
            {
                // Removing a message drops its text from the Map and its entry from MessageList.
                // An emptied list is set back to null, matching the null check above and the
                // creation in the add handler. The rows are then rebuilt, so each captured index
                // again matches its message.
                languageData.Map.Remove(textID);
                questStage.MessageList.RemoveAt(index);
                if (questStage.MessageList?.Count == 0)
                {
                    questStage.MessageList = null;
                }
                UpdateMessageList(msgList, questStage, languageData);
            });
            string entityInfoID = questStage.MessageList[i].EntityInfoID;
            UpdateEntityName(msgContainer, entityInfoID);
            msgContainer["EntityBtn"].SetButtonOnClick(() =>
            {
                // The entity picker opens with 1 as its argument. The first returned ID becomes
                // the message's entity, and an empty result clears it to null.
                Action<List<string>> callback = (entityIDList) =>
                {
                    if(entityIDList.Count > 0)
                    {
                        questStage.MessageList[index].EntityInfoID = entityIDList[0];
                        UpdateEntityName(msgContainer, entityIDList[0]);
                    }
                    else
                    {
                        questStage.MessageList[index].EntityInfoID = null;
                        UpdateEntityName(msgContainer, null);
                    }
                };
                UIManager.Instance.OpenUnique(PanelEnum.SelectMapEntity, callback, 1);
            });
        }
    }

    public void OnEditIDBtn()
    {
        if (mCurQuest != null)
        {
            Action<string> callback = delegate (string newID)
            {
                // The rename happens only when the ID differs and SetQuestID succeeds. The row
                // container is then moved to the new key in mQuestUIMap, relabelled and reselected
                // through OnQuestItem.
                if (mCurQuest.ID != newID)
                {
                    string oldID = mCurQuest.ID;
                    if (QuestModel.Instance.SetQuestID(oldID, newID))
                    {
                        var questUI = GetQuestUI(oldID);
                        mQuestUIMap.Remove(oldID);
                        mQuestUIMap[newID] = questUI;
                        UpdateQuestItem(newID);
                        OnQuestItem(newID);
                    }
                }
            };
            UIManager.Instance.OpenUnique(PanelEnum.EditorString, mCurQuest.ID, callback, "Name");
        }
    }

    public void OnEditNameBtn()
    {
        if (mCurQuest != null)
        {
            // The name lives under "Name" in the quest's language data; after editing, both the
            // details and the quest's row are refreshed.
            Action<string> callback = delegate (string path)
            {
                OnQuestItem(mCurQuest.ID);
                UpdateQuestItem(mCurQuest.ID);
            };
            UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, mCurQuest.GetLanguageData(), callback, "Name");
        }
    }

    private void UpdateEntityName(TransformContainer container, string entityInfoID)
    {
        if (entityInfoID != null)
        {
            var entityInfo = MapEntityModel.Instance.GetEntityInfo(entityInfoID);
            container["EntityName"].TextMeshProUGUI.text = entityInfo.GetName();
        }
        else
        {
            // A null entity ID shows a fixed placeholder text.
            container["EntityName"].TextMeshProUGUI.text = "无";
        }
    }
}
