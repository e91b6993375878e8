/*
 * Loads the game's localization config and name data, then serves text in the chosen language.
 * Texts are looked up by numeric ID in one main table per language, or by type and config key from
 * per-type files that are loaded on demand and cached in mTextMap. Init must run first, because
 * SetLanguageID and every lookup read the config that Init loads; SetLanguageID also rebuilds the
 * per-type caches. The rest of the class edits the main table and the ID ranges ("classes") that
 * group text IDs, and saves both back through DataManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Custom;

public partial class LocalizationManager : Singleton<LocalizationManager>
{
    private ILogService mLogservice;
    /// <summary>
    /// Per-type caches, indexed by the int value of LocalizationType, each mapping a config key to
    /// its loaded LanguageData. SetLanguageID rebuilds the list with one empty dictionary per type,
    /// so code that indexes it by type relies on that having run.
    /// </summary>
    public List<Dictionary<string, LanguageData>> mTextMap = new List<Dictionary<string, LanguageData>>();
    private LocalizationGameData mLocalizationGameData;
    private const string LocalizationConfigName = "Localizations/LocalizationConfig";
    private const string NameDataPath = "Localizations/NameData";

    /// <summary>
    /// Surname and personal-name lists used by the name generators and by GenerateChineseFile;
    /// loaded once in Init and not reloaded by Reset.
    /// </summary>
    private NameData mNameData;


    /// <summary>
    /// Main text table of the current language, keyed by the decimal string of a text ID.
    /// </summary>
    private LanguageData mLanguageData;
    /// <summary>
    /// Index into the config's ConfigList. SetLanguageID stores it even when it is out of range.
    /// </summary>
    private int mlocalizationId;

    private const string DefaultDataPath = "Localizations/";

    /// <summary>
    /// Maps a placeholder key to its replacement text, filled in Init.
    /// </summary>
    public Dictionary<string, string> FormatParamMap = new Dictionary<string, string>();

    /// <summary>
    /// A localizationId of -1 selects language 0. The config must be loaded before SetLanguageID,
    /// which reads ConfigList. Each FormatParamType name from ENTITY up to Count first maps to
    /// itself in square brackets, for example "ENTITY" to "[ENTITY]". PlaceholderMap entries are
    /// copied afterwards, so they override those defaults for the same key.
    /// </summary>
    public void Init(ILogService logService, int localizationId = -1)
    {
        mLogservice = logService;
        if (localizationId == -1)
        {
            localizationId = 0;
        }
        mLocalizationGameData = Singleton<DataManager>.Instance.Load<LocalizationGameData>(LocalizationConfigName, DataType.Game);
        mNameData = Singleton<DataManager>.Instance.Load<NameData>(NameDataPath,DataType.Game);

        SetLanguageID(localizationId);
        for (FormatParamType i = FormatParamType.ENTITY; i < FormatParamType.Count; i++)
        {
            string key = EnumExtension.FastToString(i, (int)i);
            FormatParamMap[key] = string.Format("[{0}]", key);
        }
        foreach (var kv in mLocalizationGameData.PlaceholderMap)
        {
            FormatParamMap[kv.Key] = kv.Value;
        }
    }

    /// <summary>
    /// Appends the current language's file name to dir and loads that file. Returns null when the
    /// current language index is not in ConfigList.
    /// </summary>
    public LanguageData LoadLanguageData(string dir)
    {
        if (mLocalizationGameData.ConfigList.Count > mlocalizationId)
        {
            string path = mLocalizationGameData.ConfigList[mlocalizationId].File;
            return Singleton<DataManager>.instance.Load<LanguageData>(dir + path, DataType.Game);
        }
        return null;
    }

    /// <summary>
    /// Builds the per-type path by formatting the type's path template with configKey. It then
    /// appends the current language's file name through LoadLanguageData(string) and caches the
    /// result, replacing any entry already held for that key. The result is cached even when it is
    /// null.
    /// </summary>
    public LanguageData LoadLanguageData(int type, string configKey)
    {
        string path = string.Format(mLocalizationGameData.TypeFileConfigList[type].Path, configKey);
        if (mTextMap[type] == null)
        {
            mTextMap[type] = new Dictionary<string, LanguageData>();
            
        }
        LanguageData data = LoadLanguageData(path);
        mTextMap[type][configKey] = data;
        return data;
    }
    /// <summary>
    /// Reloads the config from disk and reapplies the current language index. This also empties
    /// every per-type cache. Name data and FormatParamMap are left as they are.
    /// </summary>
    public void Reset()
    {
        mLocalizationGameData = Singleton<DataManager>.Instance.Load<LocalizationGameData>(LocalizationConfigName, DataType.Game);
        SetLanguageID(mlocalizationId);
    }
    /// <summary>
    /// An out-of-range ID is stored but only logged, so the previous language's main table stays in
    /// use. The per-type caches are cleared in either case, and one empty dictionary is added per
    /// LocalizationType value.
    /// </summary>
    public void SetLanguageID(int languageID)
    {
        mlocalizationId = languageID;
        if (mLocalizationGameData.ConfigList.Count > languageID)
        {
            string path = DefaultDataPath + mLocalizationGameData.ConfigList[languageID].File;
            mLanguageData = Singleton<DataManager>.Instance.Load<LanguageData>(path, DataType.Game);
        }
        else
        {
            mLogservice.LogError("语言加载出错，找不到localizationId:" + languageID);
        }
        mTextMap.Clear();
        for(int i = 0; i < (int)LocalizationType.Count; i++)
        {
            Dictionary<string, LanguageData> typeDataMap = new Dictionary<string, LanguageData>();
            mTextMap.Add(typeDataMap);
        }
    }

    #region 获取文本.
    public int GetCurLanguageID()
    {
        return mlocalizationId;
    }
    /// <summary>
    /// ID -1 returns a fixed literal without any lookup. A missing ID logs a warning and returns
    /// null. Callers such as ModifyTextID treat that null as "no text".
    /// </summary>
    public string GetText(int id)
    {
        if(id == -1)
        {
            return "缺省文本";
        }
        string result;

        // The integer is converted to its string key through Zstring inside a Zstring.Block scope.
        using (Zstring.Block())
        {
            Zstring key = id;
            if (!mLanguageData.Map.TryGetValue(key.ToString(), out result))
            {
                mLogservice.LogWarning("找不到文本，id为" + id);
            }
        }

        return result;
    }

    /// <summary>
    /// Same miss behaviour as GetText(int): a warning is logged and null is returned.
    /// </summary>
    public string GetText(string key)
    {
        string result;
        if (!mLanguageData.Map.TryGetValue(key, out result))
        {
            mLogservice.LogWarning("找不到文本，key为" + key);
        }
        return result;

    }
    /// <summary>
    /// Checks the main table only and logs nothing, unlike GetText.
    /// </summary>
    public bool ContainsText(int id)
    {
        if (mLanguageData.Map.ContainsKey(id.ToString()))
        {
            return true;
        }
        return false;
    }
    public bool ContainsText(string key)
    {
        if (mLanguageData.Map.ContainsKey(key))
        {
            return true;
        }
        return false;
    }

    public string GetText(LocalizationType type, string configKey, string textKey)
    {
        return GetText((int)type, configKey, textKey);
    }
    /// <summary>
    /// On first use for a configKey, the per-type file is loaded and cached through
    /// GetLanguageData. A missing textKey returns an empty string, not null.
    /// </summary>
    public string GetText(int type,string configKey,string textKey)
    {
        string result;
        if (!GetLanguageData(type, configKey).Map.TryGetValue(textKey, out result))
        {
            return string.Empty;
        }
        return result;
    }
    public LanguageData LoadLanguageData(LocalizationType type, string configKey)
    {
        return LoadLanguageData((int)type, configKey);
    }
    public LanguageData GetLanguageData(LocalizationType type, string configKey)
    {
        return GetLanguageData((int)type, configKey);
    }
    /// <summary>
    /// Returns the cached data for this type and key, loading and caching it on a miss.
    /// </summary>
    public LanguageData GetLanguageData(int type,string configKey)
    {
        LanguageData result;
        if (!mTextMap[type].TryGetValue(configKey, out result))
        {
            result = LoadLanguageData(type, configKey);
        }
        return result;
    }
    /// <summary>
    /// Files the data under its own Type and ID. If an entry with that ID already exists, the first
    /// one is kept and the new one is ignored.
    /// </summary>
    public void AddLanguageData(LanguageData languageData)
    {
        Dictionary<string, LanguageData> typeDataMap = mTextMap[languageData.Type];
        if (!typeDataMap.ContainsKey(languageData.ID))
        {
            typeDataMap.Add(languageData.ID, languageData);
        }
    }

    public void SaveLanguageData(LocalizationType type, string configKey, LanguageData data)
    {
        SaveLanguageData((int)type, configKey, data);
    }
    /// <summary>
    /// The texts of a kind and key in another language (languageID), read from its file, not kept.
    /// </summary>
    public LanguageData LoadLanguageData(int type, string configKey, int languageID)
    {
        string path = string.Format(mLocalizationGameData.TypeFileConfigList[type].Path, configKey);
        return Singleton<DataManager>.instance.Load<LanguageData>(path + mLocalizationGameData.ConfigList[languageID].File, DataType.Game);
    }
    /// <summary>
    /// A negative languageID means the current language. The path is built the same way as in the
    /// loaders: the formatted type path followed by the language's file name.
    /// </summary>
    public void SaveLanguageData(int type,string configKey,LanguageData data, int languageID = -1)
    {
        string path = string.Format(mLocalizationGameData.TypeFileConfigList[type].Path, configKey);
        string file = mLocalizationGameData.ConfigList[languageID < 0 ? mlocalizationId : languageID].File;

        Singleton<DataManager>.instance.Save(path + file, data, DataType.Game);

    }


    /// <summary>
    /// 格式化文本加载
    /// </summary>
    /// <param name="formatTextID"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public string Format(int formatTextID, params object[] args)
    {
        if (formatTextID == -1)
        {
            return "缺省文本";
        }

        string result = null;
        using (Zstring.Block())
        {
            Zstring key = formatTextID;
            if (mLanguageData.Map.TryGetValue(key.ToString(), out result))
            {

                StringBuilder stringBuilder = Util.GetStringBuilder();
                stringBuilder.AppendFormat(result, args);
                result = stringBuilder.ToString();
                Util.RecycleStringBuiler(stringBuilder);
            }
            else
            {
                mLogservice.LogWarning("找不到文本，id为" + formatTextID);
            }
        }

        return result;
    }

    /// <summary>
    /// Formats a given template with args through a pooled StringBuilder. The same FormatException
    /// rule applies as in Format(int, ...).
    /// </summary>
    public string Format(string text, params object[] args)
    {
        StringBuilder stringBuilder = Util.GetStringBuilder();
        stringBuilder.AppendFormat(text, args);
        text = stringBuilder.ToString();
        Util.RecycleStringBuiler(stringBuilder);
        return text;
    }
    #endregion

    public List<LocalizationConfig> GetAllLanguages()
    {
        return mLocalizationGameData.ConfigList;
    }


    /// <summary>
    /// Adds or replaces a text in the current table. Only a new ID raises the Count of every class
    /// whose range contains it, so replacing an existing text leaves the counts unchanged.
    /// </summary>
    public void SetText(int id, string content)
    {
        string strID = id.ToString();

        if (mLanguageData.Map.ContainsKey(strID)){
            mLanguageData.Map[strID] = content;
        }
        else
        {
            mLanguageData.Map.Add(strID, content);
            AddClassConfigCount(id, 1);
        }
        Util.SortDictionaryByKeyASC(mLanguageData.Map);
    }

    /// <summary>
    /// The class counts are lowered only when the ID was actually present, which keeps them matched
    /// to SetText.
    /// </summary>
    public void RemoveText(int textID)
    {
        string strID = textID.ToString();
        if (mLanguageData.Map.ContainsKey(strID))
        {
            mLanguageData.Map.Remove(strID);
            AddClassConfigCount(textID, -1);
        }

        
    }

    /// <summary>
    /// Moves a text to a new ID only when the target has no text (null or empty) and the source
    /// exists. The GetText(targetID) check logs a warning whenever the target is free. Target ID -1
    /// never qualifies, because GetText returns a non-empty literal for it. Example: moving 100 to
    /// a free 200 adds 1 to the classes containing 200 and subtracts 1 from the classes containing
    /// 100.
    /// </summary>
    public bool ModifyTextID(int srcID, int targetID)
    {
        bool result = false;
        if (String.IsNullOrEmpty(GetText(targetID)) && ContainsText(srcID))
        {
            string srcText = GetText(srcID);
            SetText(targetID, srcText);
            RemoveText(srcID);
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Assumes at least one class exists. The new range starts right after the last list entry's
    /// range: a last class starting at 20000 with capacity 10000 gives a new class starting at
    /// 30000 with capacity 10000. Its ID comes from the config's incremented MaxID.
    /// </summary>
    public void AddClass()
    {
        LocalizationClassConfig last = mLocalizationGameData.ClassConfigList[mLocalizationGameData.ClassConfigList.Count - 1];
        LocalizationClassConfig next = new LocalizationClassConfig();
        next.ID = ++mLocalizationGameData.MaxID;
        next.Name = "";
        next.StartIndex = last.StartIndex + last.Capacity;
        next.Capacity = 10000;
        mLocalizationGameData.ClassConfigList.Add(next);
    }

    /// <summary>
    /// Ranges may overlap, so one text ID can change the Count of several classes.
    /// </summary>
    public void AddClassConfigCount(int textID,int amount)
    {
        List<int> indexList = GetClassByTextID(textID);
        foreach(int index in indexList)
        {
            mLocalizationGameData.ClassConfigList[index].Count += amount;
        }
    }
    /// <summary>
    /// After the edit, the list is re-sorted by StartIndex, so the edited class may no longer be at
    /// index. The class object itself is returned; null is returned if index is out of range.
    /// </summary>
    public LocalizationClassConfig SetClass(int index,string name,int startIndex,int capacity)
    {
        LocalizationClassConfig result = null;

        if (mLocalizationGameData.ClassConfigList.Count > index)
        {
            LocalizationClassConfig config = mLocalizationGameData.ClassConfigList[index];
            config.Name = name;
            config.StartIndex = startIndex;
            config.Capacity = capacity;
            mLocalizationGameData.ClassConfigList.Sort((LocalizationClassConfig x, LocalizationClassConfig y) =>
            {
                return x.StartIndex.CompareTo(y.StartIndex);
            });
            result = config;
        }
        return result;
    }

    public List<LocalizationClassConfig> GetClassConfigList()
    {
        return mLocalizationGameData.ClassConfigList;
    }

    public LocalizationClassConfig GetClassConfigByIndex(int index)
    {
        return mLocalizationGameData.ClassConfigList[index];
    }

    public int GetClassCount()
    {
        return mLocalizationGameData.ClassConfigList.Count;
    }

    /// <summary>
    /// Scans IDs from StartIndex up to, but not including, StartIndex + Capacity, collecting those
    /// present in the current table. The scan stops once the number found equals the class's Count.
    /// Since countLeft is compared only after it is incremented, a Count of 0 never triggers the
    /// early stop.
    /// </summary>
    public Dictionary<int,string> GetTextsByClassIndex(int classIndex)
    {
        int countLeft = 0;
        var result = new Dictionary<int, string>();
        if (mLocalizationGameData.ClassConfigList.Count > classIndex)
        {
            var classConfig = mLocalizationGameData.ClassConfigList[classIndex];
            for(int id = classConfig.StartIndex;id < classConfig.StartIndex + classConfig.Capacity; id++)
            {
                var strID = id.ToString();
                if(mLanguageData.Map.ContainsKey(strID))
                {
                    result.Add(id, mLanguageData.Map[strID]);
                    countLeft++;
                    if (countLeft == classConfig.Count)
                    {
                        break;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns list indexes, not class IDs, of every class whose half-open range holds textID. For
    /// example, start 10000 with capacity 10000 covers 10000 to 19999.
    /// </summary>
    public List<int> GetClassByTextID(int textID)
    {
        var result = new List<int>();
        for(int i = 0;i< mLocalizationGameData.ClassConfigList.Count;i++)
        {
            var config = mLocalizationGameData.ClassConfigList[i];
            if (config.StartIndex <= textID && config.StartIndex + config.Capacity > textID)
            {
                result.Add(i);
            }
        }
        return result;
    }

    /// <summary>
    /// Linear search by class ID; returns null if no class matches.
    /// </summary>
    public LocalizationClassConfig GetClassConfigByID(int classID)
    {
        LocalizationClassConfig result = null;
        for(int i = 0;i < mLocalizationGameData.ClassConfigList.Count;i++)
        {
            var config = mLocalizationGameData.ClassConfigList[i];
            if(config.ID == classID)
            {
                result = config;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// An unknown ID passes null to IndexOf, which yields -1.
    /// </summary>
    public int GetClassConfigIndexByID(int classID)
    {
        var config = GetClassConfigByID(classID);
        return mLocalizationGameData.ClassConfigList.IndexOf(config);
    }
    /// <summary>
    /// Writes the current language table to its file and the config, including class ranges and
    /// counts, back to the config path. Per-type cached data is not written here.
    /// </summary>
    public void Save()
    {
        string path = DefaultDataPath + mLocalizationGameData.ConfigList[mlocalizationId].File;
        Singleton<DataManager>.Instance.Save(path, mLanguageData, DataType.Game);
        Singleton<DataManager>.Instance.Save(LocalizationConfigName, mLocalizationGameData, DataType.Game);
        mLogservice.LogInfo("文本保存完成");
    }

    /// <summary>
    /// Gathers each distinct char above 127 found in the per-type data loaded so far, including its
    /// ChildMap entries, and in the current main table. Every char of every surname and personal
    /// name is added as well, with no such filter. The dictionary serves only as a set; its byte
    /// values are never read. The chars are written in the dictionary's enumeration order as one
    /// string, saved under "chinesefile".
    /// </summary>
    public void GenerateChineseFile()
    {
        Dictionary<char, byte> chineseTable = new Dictionary<char, byte>();
        foreach (var dataMap in mTextMap)
        {
            foreach (var kv in dataMap)
            {
                var languageData = kv.Value;

                foreach (var text in languageData.Map)
                {
                    for (int i = 0; i < text.Value.Length; i++)
                    {
                        char ch = text.Value[i];
                        if (ch > 127)
                        {
                            chineseTable[ch] = 0;
                        }
                    }
                }

                if (languageData.ChildMap != null)
                {
                    foreach (var sentence in languageData.ChildMap)
                    {
                        foreach (var text in sentence.Value.Map)
                        {
                            for (int i = 0; i < text.Value.Length; i++)
                            {
                                char ch = text.Value[i];
                                if (ch > 127)
                                {
                                    chineseTable[ch] = 0;
                                }
                            }
                        }
                    }
                }

            }
        }


        foreach (var text in mLanguageData.Map)
        {
            for (int i = 0; i < text.Value.Length; i++)
            {
                char ch = text.Value[i];
                if (ch > 127)
                {
                    chineseTable[ch] = 0;
                }
            }
        }

        foreach (var surname in mNameData.SurNameList)
        {
            for (int i = 0; i < surname.Length; i++)
            {
                chineseTable[surname[i]] = 0;
            }
        }

        foreach(var kv in mNameData.NameMap)
        {
            foreach(var personalName in kv.Value)
            {
                for (int i= 0;i < personalName.Length;i++)
                {
                    chineseTable[personalName[i]] = 0;
                }
            }
        }


        LocalizationManager.TextData textData = new LocalizationManager.TextData();
        int index = 0;

        char[] chars = new char[chineseTable.Count ];
        foreach (var kv in chineseTable)
        {
            chars[index] = kv.Key;
            index++;
        }
        textData.text = new string(chars);
        Singleton<DataManager>.instance.Save("chinesefile", textData, DataType.Game);
    }

    /// <summary>
    /// Wrapper used to save one string through DataManager.
    /// </summary>
    public class TextData
    {
        public string text;
    }
}
