using System.Collections.Generic;

/// <summary>
/// Go game records (kifu) that go players on the map offer, and which of them the player has
/// finished.
/// </summary>
public class WeiqiModel : ModelBase<WeiqiModel>
{
    public WeiqiGameData mGameData;
    public List<int> mFinishedList;

    public void Init(ILogService logService)
    {
        base.Init();
        mName = "Weiqi";
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<int>("SaveGame", Save);
    }

    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<WeiqiGameData>(mName, DataType.Game) ?? new WeiqiGameData();
    }

    public void LoadUserData(int index)
    {
        mFinishedList = Singleton<DataManager>.Instance.Load<List<int>>(mName, DataType.User, index) ?? new List<int>();
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mFinishedList, DataType.User, index);
    }

    /// <summary>
    /// The kifu of the entity info, or -1.
    /// </summary>
    public int GetMapEntityKifu(string entityInfoID)
    {
        return mGameData.EntityKifuMap.TryGetValue(entityInfoID, out var index) ? index : -1;
    }

    public bool GetKifuFinish(int index)
    {
        return mFinishedList.Contains(index);
    }

    public string GetKifu(int index)
    {
        return mGameData.KifuList[index];
    }
}
