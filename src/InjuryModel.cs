/*
 * Loads every injury kind from the game data on each LoadGameData event and serves the kinds by
 * ID. Each subfolder under the info path is one kind. The file named after its folder is loaded,
 * given its localized text, and stored under the folder name.
 */
using System.Collections.Generic;

/// <summary>
/// The kinds of injury (game data, one folder per kind).
/// </summary>
public class InjuryModel : ModelBase<InjuryModel>
{
    private const string InfoPath = "Injury/Info/";

    private ILogService mLogService;
    private Dictionary<string, InjuryInfo> mInjuryInfoMap = new Dictionary<string, InjuryInfo>();

    public void Init(ILogService logService)
    {
        mLogService = logService;
        mName = "Injury";
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
    }

    public void LoadGameData()
    {
        // The map is cleared first so that the rebuild from the folder list holds only the kinds
        // present now.
        mInjuryInfoMap.Clear();
        var idList = ListPool<string>.Get();
        DataManager.Instance.GetAllDirName(ref idList, InfoPath, DataType.Game);
        foreach (var id in idList)
        {
            var info = DataManager.Instance.Load<InjuryInfo>(InfoPath + id + "/" + id, DataType.Game);
            if (info != null)
            {
                info.SetLanguageData(LocalizationManager.Instance.GetLanguageData((int)LocalizationType.Injury, id));
                mInjuryInfoMap[id] = info;
            }
        }
        // An error is logged only when no kind loaded at all; a single folder whose file fails to
        // load is skipped without a log.
        if (mInjuryInfoMap.Count == 0)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
        ListPool<string>.Recycle(idList);
    }

    public InjuryInfo GetInjuryInfoByID(string injuryID)
    {
        // An unknown ID leaves info at its default and returns null.
        mInjuryInfoMap.TryGetValue(injuryID, out var info);
        return info;
    }
}
