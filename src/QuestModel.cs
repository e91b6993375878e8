/*
 * On the LoadGameData event, loads the quest settings and every quest info in the info directory,
 * attaching each one's localized texts. On LoadUserData, loads or creates the per-save record.
 * Init must run first to register these handlers and the log service, and a new save needs the
 * game data already loaded. SetQuestStage is the runtime path: it updates the save record, posts
 * the stage's messages, pays prestige and fires the quest triggers. The other methods serve
 * editing: creating, renaming and saving quest infos, and importing the spreadsheet export.
 */
using System.Collections.Generic;

/// <summary>
/// The story quests: their stages and texts (edited in PanelEditorQuest, imported from the
/// spreadsheet export), and per save the quests taken and the stage each has reached.
/// </summary>
public class QuestModel : ModelBase<QuestModel>
{
    public QuestGameData mGameData;
    public QuestUserData mUserData;
    /// <summary>
    /// Keyed by quest ID, which is also each info's file name under InfoDir.
    /// </summary>
    private Dictionary<string, QuestInfo> mQuestInfoMap = new Dictionary<string, QuestInfo>();
    private ILogService mLogService;

    private const string InfoDir = "Quest/QuestInfo/";
    private const string ExcelDataPath = "Quest/QuestExcel";

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Quest/Quest";
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<int>("SaveGame", Save);
    }

    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<QuestGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            // On a failed load, the method returns before the info map is cleared, so previously
            // loaded infos stay.
            mLogService.LogError(mName + "Model 游戏数据加载失败");
            return;
        }
        mQuestInfoMap.Clear();
        // The pooled list is handed back when the using block ends.
        using (ListPool<string>.Block(out var idList))
        {
            Singleton<DataManager>.Instance.GetAllFileName(ref idList, InfoDir, DataType.Game);
            foreach (var id in idList)
            {
                var info = Singleton<DataManager>.Instance.Load<QuestInfo>(InfoDir + id, DataType.Game);
                // The language data comes from the Quest localization type under the same ID as
                // the file.
                info.SetLanguageData(Singleton<LocalizationManager>.Instance.GetLanguageData((int)LocalizationType.Quest, id));
                mQuestInfoMap[id] = info;
            }
        }
    }

    /// <summary>
    /// A new game has taken the start quest.
    /// </summary>
    public void LoadUserData(int index)
    {
        mUserData = Singleton<DataManager>.Instance.Load<QuestUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            // With no save file, a fresh record is made. It reads StartQuestID, so the game data
            // must already be loaded.
            mUserData = new QuestUserData { QuestDataMap = new Dictionary<string, QuestData>(), AcceptedQuestList = new List<string>() };
            if (!string.IsNullOrEmpty(mGameData.StartQuestID))
            {
                mUserData.AcceptedQuestList.Add(mGameData.StartQuestID);
                mUserData.QuestDataMap[mGameData.StartQuestID] = new QuestData { ID = mGameData.StartQuestID };
            }
        }
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    public QuestInfo GetQuestInfo(string questID)
    {
        QuestInfo info = null;
        if (questID != null)
            mQuestInfoMap.TryGetValue(questID, out info);
        return info;
    }

    /// <summary>
    /// Moves a quest to a stage (taking it if it isn't taken; -1 drops it): the stage's messages
    /// show on the map, its prestige is paid, and the quest's triggers for that stage run.
    /// </summary>
    public void SetQuestStage(string questID, int stage)
    {
        var info = GetQuestInfo(questID);
        if (info == null)
            return;
        // Any negative stage drops the quest. The triggers below still fire with that stage.
        if (stage < 0)
        {
            mUserData.QuestDataMap.Remove(questID);
            mUserData.AcceptedQuestList.Remove(questID);
        }
        else
        {
            if (!mUserData.QuestDataMap.TryGetValue(questID, out var data))
            {
                // Taking a quest adds it to both the data map and the accepted list.
                mUserData.QuestDataMap[questID] = data = new QuestData { ID = questID };
                mUserData.AcceptedQuestList.Add(questID);
            }
            data.Stage = stage;
            // A stage at or past the stage count is only recorded. With 3 stages, stage 3 sends no
            // messages and pays no prestige, but the triggers still run.
            if (stage < info.QuestStages.Count)
            {
                var questStage = info.QuestStages[stage];
                if (questStage.MessageList != null)
                {
                    foreach (var message in questStage.MessageList)
                        EventDispatcher.Broadcast(EventString.Map_AddMessage, "", MapEntityModel.Instance.GetEntityInfo(message.EntityInfoID)?.GetName() + ": " + info.GetStageLanguageData(stage)?.GetText(message.TextID));
                }
                if (questStage.GainPrestige != 0)
                    SchoolModel.Instance.ChangePrestige(questStage.GainPrestige);
            }
        }
        // A pooled context carries the quest ID and stage to the triggers. It is recycled after
        // the event.
        Context context = ContextModel.Instance.GetContext();
        context.SetObjectArg(ContextArgType.TriggerQuest, questID);
        context.SetIntArg(ContextArgType.TriggerQuestStage, stage);
        TriggerModel.Instance.TriggerEvent(CustomFunctionType.QuestEvent, context);
        ContextModel.Instance.Recycle(context);
    }

    public Dictionary<string, QuestInfo> GetAllQuestInfoMap()
    {
        // This returns the live map, so a caller's changes affect the model.
        return mQuestInfoMap;
    }

    /// <summary>
    /// A new quest without stages; null if the ID is empty or taken.
    /// </summary>
    public QuestInfo CreateQuestInfo(string questID)
    {
        if (string.IsNullOrEmpty(questID) || mQuestInfoMap.ContainsKey(questID))
            return null;
        var info = new QuestInfo { ID = questID, QuestStages = new List<QuestStage>() };
        // A new quest's name starts out as its ID. The indexer registers its language data in the
        // localization text map, replacing any entry under that ID.
        var languageData = new LanguageData { ID = questID, Type = (int)LocalizationType.Quest, Map = new Dictionary<string, string>(), ChildMap = new Dictionary<string, LanguageData>() };
        languageData.SetText("Name", questID);
        info.SetLanguageData(languageData);
        Singleton<LocalizationManager>.Instance.mTextMap[(int)LocalizationType.Quest][questID] = languageData;
        mQuestInfoMap.Add(questID, info);
        return info;
    }

    public void SaveQuestInfo(string questID)
    {
        var info = GetQuestInfo(questID);
        // The info and its language data are saved separately, both under the quest ID.
        Singleton<DataManager>.Instance.Save(InfoDir + questID, info, DataType.Game);
        Singleton<LocalizationManager>.Instance.SaveLanguageData((int)LocalizationType.Quest, questID, info.GetLanguageData());
    }

    public void SaveInfo()
    {
        Singleton<DataManager>.Instance.Save(mName, mGameData, DataType.Game);
        foreach (var questID in mQuestInfoMap.Keys)
            SaveQuestInfo(questID);
    }

    /// <summary>
    /// Renames a quest, its files and the start quest; false if the new ID is empty or taken.
    /// </summary>
    public bool SetQuestID(string oldID, string newID)
    {
        // The rename also fails when oldID is unknown.
        if (string.IsNullOrEmpty(newID) || mQuestInfoMap.ContainsKey(newID) || !mQuestInfoMap.TryGetValue(oldID, out var info))
            return false;
        mQuestInfoMap.Remove(oldID);
        info.ID = newID;
        info.GetLanguageData().ID = newID;
        mQuestInfoMap[newID] = info;
        if (mGameData.StartQuestID == oldID)
            mGameData.StartQuestID = newID;
        // The old file is deleted and the info is saved under the new ID.
        Singleton<DataManager>.Instance.DeleteData(InfoDir + oldID, DataType.Game);
        SaveQuestInfo(newID);
        return true;
    }

    /// <summary>
    /// Replaces the quests by those of the spreadsheet export: names, stage descriptions and
    /// message texts go into the quests' language data.
    /// </summary>
    public void LoadExcelData()
    {
        var excelList = Singleton<DataManager>.Instance.Load<List<QuestExcelInfo>>(ExcelDataPath, DataType.Game);
        if (excelList == null)
            return;
        foreach (var excelInfo in excelList)
        {
            // Each quest is removed first so that CreateQuestInfo accepts its ID again.
            // Spreadsheet quests replace existing ones, and quests absent from the spreadsheet
            // stay. Nothing here writes to disk; SaveInfo does that.
            mQuestInfoMap.Remove(excelInfo.ID);
            var info = CreateQuestInfo(excelInfo.ID);
            var languageData = info.GetLanguageData();
            languageData.SetText("Name", excelInfo.Name);
            for (int i = 0; i < excelInfo.QuestStages.Count; i++)
            {
                var excelStage = excelInfo.QuestStages[i];
                var stage = new QuestStage { Name = excelStage.Name, EndStage = excelStage.EndStage, GainPrestige = excelStage.GainPrestige, GainPotential = excelStage.GainPotential, AllianceRelations = excelStage.AllianceRelations };
                // Each stage's language data is keyed by its index as a string ("0", "1", …) in
                // the quest's ChildMap.
                var stageData = new LanguageData { ID = i.ToString(), Type = languageData.Type, Map = new Dictionary<string, string>(), ChildMap = new Dictionary<string, LanguageData>() };
                stageData.SetText("Desc", excelStage.Desc);
                if (excelStage.MessageList != null)
                {
                    stage.MessageList = new List<QuestMessage>();
                    foreach (var excelMessage in excelStage.MessageList)
                    {
                        stage.MessageList.Add(new QuestMessage { EntityInfoID = excelMessage.EntityInfoID, TextID = excelMessage.TextID });
                        // Each message's text is stored in the stage's language data under its
                        // TextID, the key SetQuestStage reads it by.
                        stageData.SetText(excelMessage.TextID, excelMessage.Text);
                    }
                }
                languageData.ChildMap[stageData.ID] = stageData;
                info.QuestStages.Add(stage);
            }
        }
    }
}
