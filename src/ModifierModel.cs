/*
 * Keeps modifier definitions (ModifierInfo) and live Modifier instances. Definitions are read from
 * per-key game-data folders into ModifierInfoMap. Live instances belong to the current save slot's
 * user data and are reused through a stack. Init subscribes to the save and load events, so
 * LoadGameData must run before SetModifierID or SaveInfo touch mGameData, and LoadUserData must
 * run before any instance method. Editor-side methods add, rename, clone and save definitions. A
 * rename is also carried into state infos, martial skill infos, items and triggers, and each
 * changed record is saved again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModifierModel : ModelBase<ModifierModel>
{
    private ILogService mLogService;

    /// <summary>
    /// Cache keyed by definition ID, filled by LoadModifierInfoByID, AddModifierInfo and
    /// CloneModifierInfo.
    /// </summary>
    public Dictionary<string, ModifierInfo> ModifierInfoMap { get; private set; } = new Dictionary<string, ModifierInfo>();
    public ModifierUserData mUserData;
    public ModifierGameData mGameData;
    /// <summary>
    /// Reset instances waiting for reuse by GenerateModifier; it is not saved, so it starts empty
    /// each session.
    /// </summary>
    private Stack<Modifier> ModifierStack = new Stack<Modifier>();

    /// <summary>
    /// Each definition lives at ModifierInfo/key/key, so the folder name and file name both equal
    /// its ID.
    /// </summary>
    private const string ModifierInfoPath = "ModifierInfo/";
    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Modifier";
        // SaveGame and LoadUserData pass the save slot index; LoadGameData takes none.
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
    }

    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<ModifierGameData>(mName, DataType.Game);
        // If the game data fails to load, the method logs and stops before scanning definition
        // folders.
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
            return;
        }
        // Pooled list, returned by Recycle below; it receives the folder names under
        // ModifierInfo/.
        var keyList = ListPool<string>.Get();
        Singleton<DataManager>.Instance.GetAllDirName(ref keyList, ModifierInfoPath, DataType.Game);
        for (int i = 0; i < keyList.Count; i++)
        {
            var key = keyList[i];
            // A folder "modifier3" loads ModifierInfo/modifier3/modifier3; keys whose file fails
            // to load are simply left out of the map.
            LoadModifierInfoByID(key);
        }
        ListPool<string>.Recycle(keyList);

    }

    public void LoadUserData(int index)
    {
        mUserData = Singleton<DataManager>.Instance.Load<ModifierUserData>(mName, DataType.User, index);
        // A slot with no saved modifier data starts with an empty instance map.
        if (mUserData == null)
        {
            mUserData = new ModifierUserData()
            {
                ModifierMap = new Dictionary<int, Modifier>(),
            };
        }
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    public ModifierInfo GetModifierInfoByID(string ID)
    {

        // Lazy lookup: returns null if the ID is neither cached nor loadable.
        if (!ModifierInfoMap.TryGetValue(ID, out var modifierInfo))
        {
            modifierInfo = LoadModifierInfoByID(ID);     // 缓存中没有则从表格加载
        }
        return modifierInfo;
    }

    public ModifierInfo LoadModifierInfoByID(string key)
    {
        var path = ModifierInfoPath + key + "/" + key;
        var modifierInfo = Singleton<DataManager>.Instance.Load<ModifierInfo>(path, DataType.Game);
        if (modifierInfo != null)
        {
            // Language data is attached before caching, and an existing entry with the same key is
            // replaced.
            modifierInfo.SetLanguageData(Singleton<LocalizationManager>.Instance.LoadLanguageData(LocalizationType.Modifier, key));
            ModifierInfoMap[key] = modifierInfo;
        }
        return modifierInfo;
    }

    public Modifier GenerateModifier()
    {
        Modifier modifier;
        if (ModifierStack.Count > 0)
        {
            modifier = ModifierStack.Pop();
        }
        else
        {
            modifier = new Modifier();
        }
        // The ID is assigned after popping, so reused objects never keep an old ID.
        modifier.ID = GetNextModifierID();

        // Registering in user data is what makes the instance saved with the slot; this needs
        // LoadUserData to have run.
        mUserData.ModifierMap[modifier.ID] = modifier;

        return modifier;
    }

    public void RecycleModifier(int modifierID)
    {
        // Unknown IDs are ignored; an instance is reset before it is pooled, so the next
        // GenerateModifier gets it clean.
        if (mUserData.ModifierMap.TryGetValue(modifierID, out var modifier))
        {
            mUserData.ModifierMap.Remove(modifierID);
            modifier.Reset();
            ModifierStack.Push(modifier);
        }
    }

    private int GetNextModifierID()
    {
        // Pre-increment: with the counter at 0 the first ID is 1, and since the counter lives in
        // user data, IDs keep rising across sessions.
        return ++mUserData.CurModifierID;
    }

    public Modifier GetModifier(int modifierID)
    {
        // Returns null when no instance has that ID.
        mUserData.ModifierMap.TryGetValue(modifierID, out var modifier);
        return modifier;
    }

    public ModifierInfo AddModifierInfo()
    {
        var modifierInfo = new ModifierInfo() { Group = -1 };
        // With 5 cached entries this gives "modifier5"; Dictionary.Add below requires that key to
        // be unused.
        modifierInfo.ID = "modifier" + ModifierInfoMap.Count;
        var languageData = new LanguageData()
        {
            ID = modifierInfo.ID,
            Type = (int)LocalizationType.Modifier,
            Map = new Dictionary<string, string>()
        };
        // Placeholder texts; nothing is written to disk until SaveModifierInfo is called.
        languageData.SetText("Name", "name " +modifierInfo.ID);
        languageData.SetText("Desc", "desc " + modifierInfo.ID);
        languageData.SetText("EffectDesc", string.Empty);
        languageData.SetText("RemoveDesc", string.Empty);
        modifierInfo.SetLanguageData(languageData);
        modifierInfo.AdditionalState = ModifierState.None;

        ModifierInfoMap.Add(modifierInfo.ID, modifierInfo);
        return modifierInfo;
    }

    public bool SetModifierID(string oldID,string newID)
    {
        var modifierInfo = GetModifierInfoByID(oldID);
        // If newID is taken, the method logs and returns false without changing anything.
        if (!ModifierInfoMap.ContainsKey(newID))
        {
            modifierInfo.ID = newID;
            modifierInfo.GetLanguageData().ID = newID;
            // The localization text entry is re-keyed the same way as ModifierInfoMap, so both
            // lookups follow the new ID.
            Singleton<LocalizationManager>.Instance.mTextMap[(int)LocalizationType.Modifier].Remove(oldID);
            Singleton<LocalizationManager>.Instance.mTextMap[(int)LocalizationType.Modifier].Add(newID, modifierInfo.GetLanguageData());
            ModifierInfoMap.Add(newID, modifierInfo);
            ModifierInfoMap.Remove(oldID);

            // The old folder is deleted because its path embeds the old ID; the definition is then
            // saved under the new one.
            Singleton<DataManager>.Instance.DeleteDir(ModifierInfoPath + oldID, DataType.Game);
            SaveModifierInfo(newID);

            // 更改modifierState引用
            foreach (var modifierStateInfo in mGameData.ModifierStateInfoMap)
            {
                // Reads mGameData, so this requires a successful LoadGameData.
                if (modifierStateInfo.Value.RelateModifierID.Equals(oldID))
                {
                    modifierStateInfo.Value.RelateModifierID = newID;
                }
            }
            // Game data is saved once, after every state info has been updated.
            Singleton<DataManager>.Instance.Save(mName, mGameData, DataType.Game);

            // 更改武学信息引用
            var msModel = MartialSkillModel.Instance;
            foreach (var martialSkillInfo in msModel.GetAllMartialSkillInfos().Values)
            {
                // A martial skill info is saved only when its UpdateModifierID reports a change.
                if (martialSkillInfo.UpdateModifierID(oldID, newID))
                {
                    msModel.SaveMartialInfo(martialSkillInfo);
                }
            }
            // 更改物品信息引用
            foreach (var itemPair in ItemModel.Instance.mItemInfoMap)
            {
                if(itemPair.Value.UpdateModifierID(oldID, newID))
                {
                    ItemModel.Instance.SaveItemInfo(itemPair.Key);
                }
            }
            // 更改触发器引用
            var triggerChanged = false;
            foreach (var trigger in TriggerModel.Instance.GetAllTriggers().Values)
            {
                if (trigger.UpdateModifierID(oldID, newID))
                {
                    triggerChanged = true;
                }
            }
            // All triggers are saved together, once, if any of them changed.
            if (triggerChanged)
            {
                TriggerModel.Instance.SaveByEditor();
            }
            return true;
        }
        Debug.Log("modifier[" + newID + "]已存在");
        return false;
    }

    public void SaveInfo()
    {
        // Writes the shared game data (including state infos), not the per-definition files.
        Singleton<DataManager>.Instance.Save(mName, mGameData, DataType.Game);
    }
    public void FixInfo()
    {

    }
    public void SaveModifierInfo(string ID)
    {
        // Looks the definition up, loading it if needed, then saves it.
        var modifierInfo = GetModifierInfoByID(ID);
        SaveModifierInfo(modifierInfo);
    }
    public void SaveModifierInfo(ModifierInfo modifierInfo)
    {
        Singleton<DataManager>.Instance.Save(ModifierInfoPath + modifierInfo.ID + "/" + modifierInfo.ID, modifierInfo, DataType.Game);
        // Language data is saved separately under the same ID.
        if (modifierInfo.GetLanguageData() != null)
        {
            Singleton<LocalizationManager>.Instance.SaveLanguageData(LocalizationType.Modifier, modifierInfo.ID, modifierInfo.GetLanguageData());
        }
        Debug.Log("Modifier[" + modifierInfo.ID + "]保存完成");
    }

    public void SaveAllModifierInfo()
    {
        // Only cached definitions are saved.
        foreach (var modifierInfo in ModifierInfoMap.Values)
        {
            SaveModifierInfo(modifierInfo);
        }
    }

    public ModifierInfo CloneModifierInfo(ModifierInfo originModifierInfo, string newID)
    {
        // Returns null when newID is taken; the clone is only in memory until it is saved.
        if (!ModifierInfoMap.ContainsKey(newID))
        {
            var newModifierInfo = originModifierInfo.CloneObject(true);
            newModifierInfo.ID = newID;
            if (newModifierInfo.GetLanguageData() != null)
            {
                newModifierInfo.GetLanguageData().ID = newID;
            }
            ModifierInfoMap.Add(newModifierInfo.ID, newModifierInfo);
            return newModifierInfo;
        }
        return null;
    }
}
