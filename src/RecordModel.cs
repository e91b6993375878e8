/// <summary>
/// Holds localized record titles indexed by record type and turns AddRecord calls into a
/// Record.AddRecord broadcast; game data arrives only through the LoadGameData event subscribed in
/// Init.
/// </summary>
public class RecordUserData
{

}

public class RecordGameData
{
    public int[] RecordTitles;
}

public class RecordModel : ModelBase<RecordModel>
{
    private ILogService mLogService;
    public RecordUserData mUserData;
    public RecordGameData mGameData;

    public void Init(ILogService logService)
    {
        Init();
        mLogService = logService;
        mName = "Record";
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
    }

    /// <summary>
    /// 加载记录系统游戏数据
    /// </summary>
    public void LoadGameData()
    {
        mGameData = DataManager.Instance.Load<RecordGameData>(mName, DataType.Game, -1);

        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    /// <summary>
    /// 添加记录
    /// </summary>
    /// <param name="recordType"></param>
    /// <param name="msg"></param>
    public void AddRecord(RecordType recordType, string msg, string colorCode = "")
    {
        // RecordType's integer value indexes RecordTitles directly, so a type past the array's end
        // throws; the title ID is localized before color, title and message are broadcast.
        var title = LocalizationManager.Instance.GetText(mGameData.RecordTitles[(int)recordType]);
        EventDispatcher.Broadcast("Record.AddRecord", colorCode, title, msg);
    }
}
