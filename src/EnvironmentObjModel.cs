/*
 * Keeps environment object templates and the objects each save places in the world. LoadGameData
 * reads one template per file under the info folder and attaches its localized texts. LoadUserData
 * and Save move the objects and the next free ID in and out of a save slot. The editor side adds,
 * renames and saves templates, keeping each template's file, its language data and the map entity
 * infos that point at it in step.
 */
using System.Collections.Generic;

/// <summary>
/// Environment objects: their templates (editable in PanelEnvironmentObjEditor) and, per save,
/// the objects placed in the world with their on/off state.
/// </summary>
public class EnvironmentObjModel : ModelBase<EnvironmentObjModel>
{
    /// <summary>
    /// Null until LoadUserData runs; GetEnvObjData and GenerateEnvObjData read it.
    /// </summary>
    public EnvironmentObjUserData mUserData;
    /// <summary>
    /// Template ID to template; cleared and rebuilt on each LoadGameData.
    /// </summary>
    private Dictionary<string, EnvironmentObjInfo> mEnvObjInfoMap = new Dictionary<string, EnvironmentObjInfo>();

    private const string InfoPath = "EnvironmentObj/EnvironmentObjInfo/";

    public void Init(ILogService logService)
    {
        base.Init();
        mName = "EnvironmentObj";
        // All three hooks are events, so Init must run before they are broadcast; user data
        // arrives by save slot index.
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<int>("SaveGame", Save);
    }

    public void LoadGameData()
    {
        mEnvObjInfoMap.Clear();
        // The ID list is borrowed from ListPool and given back when the block ends.
        using (ListPool<string>.Block(out var idList))
        {
            Singleton<DataManager>.Instance.GetAllFileName(ref idList, InfoPath, DataType.Game);
            foreach (var id in idList)
            {
                var info = Singleton<DataManager>.Instance.Load<EnvironmentObjInfo>(InfoPath + id, DataType.Game);
                // Each template's texts are looked up under the same ID as its file name.
                info.SetLanguageData(Singleton<LocalizationManager>.Instance.GetLanguageData((int)LocalizationType.EnvironmentObj, id));
                // Keyed by file name, so the file name serves as the template's ID in the map.
                mEnvObjInfoMap[id] = info;
            }
        }
    }

    public void LoadUserData(int index)
    {
        // An empty or missing slot starts with fresh user data: no objects and NextID 0.
        mUserData = Singleton<DataManager>.Instance.Load<EnvironmentObjUserData>(mName, DataType.User, index) ?? new EnvironmentObjUserData();
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    public EnvironmentObjInfo GetEnvObjInfo(string id)
    {
        // An unknown ID gives null.
        mEnvObjInfoMap.TryGetValue(id, out var info);
        return info;
    }

    public Dictionary<string, EnvironmentObjInfo> GetAllEnvObjInfoMap()
    {
        return mEnvObjInfoMap;
    }

    public EnvironmentObjData GetEnvObjData(int id)
    {
        mUserData.EnvObjDataMap.TryGetValue(id, out var data);
        return data;
    }

    /// <summary>
    /// A new object of the info, switched off.
    /// </summary>
    public EnvironmentObjData GenerateEnvObjData(string infoID)
    {
        // NextID is read and then raised: with NextID 5 the object gets ID 5 and NextID becomes 6.
        // Add throws on a key already present.
        var data = new EnvironmentObjData { ID = mUserData.NextID++, InfoID = infoID };
        mUserData.EnvObjDataMap.Add(data.ID, data);
        return data;
    }

    /// <summary>
    /// The editor's catalogs, in the order their first object is met.
    /// </summary>
    public List<EnvironmentObjEditorCatalog> GetCatalogList()
    {
        var catalogList = new List<EnvironmentObjEditorCatalog>();
        foreach (var info in mEnvObjInfoMap.Values)
        {
            // A null catalog is grouped under the empty name. Find scans the list, so each info
            // costs a pass over the catalogs built so far.
            var catalog = catalogList.Find(c => c.Name == (info.Catalog ?? string.Empty));
            if (catalog == null)
            {
                catalog = new EnvironmentObjEditorCatalog { Name = info.Catalog ?? string.Empty, EnvObjInfoIDList = new List<string>() };
                catalogList.Add(catalog);
            }
            catalog.EnvObjInfoIDList.Add(info.ID);
        }
        return catalogList;
    }

    /// <summary>
    /// A new template under the first free number, with every text empty.
    /// </summary>
    public EnvironmentObjInfo AddEnvObjInfo()
    {
        // Starts at the template count and climbs past taken keys. Example: with keys "0", "1" and
        // "3", the count 3 is taken, so the new ID is "4".
        int id = mEnvObjInfoMap.Count;
        while (mEnvObjInfoMap.ContainsKey(id.ToString()))
            id++;
        var info = new EnvironmentObjInfo { ID = id.ToString(), Catalog = string.Empty, Comment = string.Empty };
        var languageData = new LanguageData { ID = info.ID, Type = (int)LocalizationType.EnvironmentObj, Map = new Dictionary<string, string>(), ChildMap = new Dictionary<string, LanguageData>() };
        // Every EnvironmentObjText member from DefaultName up to, but not including, MaxCount gets
        // an empty text under its name.
        for (var textType = EnvironmentObjText.DefaultName; textType < EnvironmentObjText.MaxCount; textType++)
            languageData.SetText(textType.ToString(), string.Empty);
        info.SetLanguageData(languageData);
        // Also registered in the localization text map, so the template's texts are found there
        // before they are ever saved.
        Singleton<LocalizationManager>.Instance.mTextMap[(int)LocalizationType.EnvironmentObj][info.ID] = languageData;
        mEnvObjInfoMap.Add(info.ID, info);
        return info;
    }

    public void SaveEnvObjInfo(string id)
    {
        var info = GetEnvObjInfo(id);
        Singleton<DataManager>.Instance.Save(InfoPath + id, info, DataType.Game);
        // The template file and its language data are saved together.
        Singleton<LocalizationManager>.Instance.SaveLanguageData((int)LocalizationType.EnvironmentObj, id, info.GetLanguageData());
    }

    public void SaveByEditor()
    {
        foreach (var id in mEnvObjInfoMap.Keys)
            SaveEnvObjInfo(id);
    }

    /// <summary>
    /// Renames a template and the map entity infos that show it; false if the new ID is taken.
    /// </summary>
    public bool SetEnvObjID(string srcID, string targetID)
    {
        // Fails on an empty target, a taken target (including one equal to the source) or an
        // unknown source.
        if (string.IsNullOrEmpty(targetID) || mEnvObjInfoMap.ContainsKey(targetID) || !mEnvObjInfoMap.TryGetValue(srcID, out var info))
            return false;
        mEnvObjInfoMap.Remove(srcID);
        info.ID = targetID;
        info.GetLanguageData().ID = targetID;
        mEnvObjInfoMap[targetID] = info;
        // The old file is deleted before saving under the new ID, so only one file remains.
        Singleton<DataManager>.Instance.DeleteData(InfoPath + srcID, DataType.Game);
        SaveEnvObjInfo(targetID);
        // Every map entity info of the environment type that pointed at the old ID is retargeted
        // and saved.
        foreach (var entityInfo in MapEntityModel.Instance.GetALLMapEntityInfoMap().Values)
        {
            if (entityInfo.Type == MapEntityType.EnvironmentObj && entityInfo.TargetID == srcID)
            {
                entityInfo.TargetID = targetID;
                MapEntityModel.Instance.SaveEntityInfo(entityInfo);
            }
        }
        return true;
    }
}
