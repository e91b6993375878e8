/*
 * Loads and saves the formulas. On the LoadGameData event it loads the shared game data, then one
 * Formular per folder under Formular/, keyed by folder name. GetFormular looks them up, and
 * SaveByEditor writes each back under its ID.
 */
using System.Collections.Generic;

/// <summary>
/// The formulas, each stored at Formular/&lt;ID&gt;/&lt;ID&gt; in the game data.
/// </summary>
public class FormularModel : ModelBase<FormularModel>
{
    private const string FormularPath = "Formular/";
    private ILogService mLogService;
    public FormularGameData mGameData;
    private Dictionary<string, Formular> mFormularMap = new Dictionary<string, Formular>();

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Formular";
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
    }

    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<FormularGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
            // Without the game data the previously loaded formulas stay in the map, since the
            // return comes before Clear.
            return;
        }
        mFormularMap.Clear();
        var keyList = ListPool<string>.Get();
        // The key list is taken from ListPool and given back with Recycle once the loop ends.
        Singleton<DataManager>.Instance.GetAllDirName(ref keyList, FormularPath, DataType.Game);
        foreach (var key in keyList)
        {
            // Example: folder "A" is read from Formular/A/A. A folder whose file fails to load is
            // skipped.
            var formular = Singleton<DataManager>.Instance.Load<Formular>(FormularPath + key + "/" + key, DataType.Game);
            if (formular != null)
            {
                mFormularMap[key] = formular;
            }
        }
        ListPool<string>.Recycle(keyList);
    }

    /// <summary>
    /// Null for an unknown ID.
    /// </summary>
    public Formular GetFormular(string ID)
    {
        Formular formular = null;
        if (ID != null)
        {
            // A null ID gives null without touching the map, as does an unknown ID.
            mFormularMap.TryGetValue(ID, out formular);
        }
        return formular;
    }

    public void SaveByEditor()
    {
        foreach (var formular in mFormularMap.Values)
        {
            // Saved under the formula's own ID, not the folder it was loaded from, so a changed ID
            // writes a new folder.
            Singleton<DataManager>.Instance.Save(FormularPath + formular.ID + "/" + formular.ID, formular, DataType.Game);
        }
    }
}
