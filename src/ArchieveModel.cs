using System;
using System.Collections.Generic;

/// <summary>
/// The list of save slots. It is user data kept outside the slots (index -1) and is rewritten
/// each time a slot is saved.
/// </summary>
public class ArchieveModel : ModelBase<ArchieveModel>
{
    public ArchieveUserData mUserData;

    public void Init()
    {
        base.Init();
        mName = "Archieve";
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadUserData);
    }

    public void LoadUserData()
    {
        mUserData = Singleton<DataManager>.Instance.Load<ArchieveUserData>(mName, DataType.User);
        if (mUserData == null)
        {
            mUserData = new ArchieveUserData { SaveDataList = new List<ArchieveData>() };
        }
    }

    /// <summary>
    /// An index past the last slot adds a new slot.
    /// </summary>
    public void Save(int index)
    {
        var data = new ArchieveData
        {
            SchoolName = SingletonMonoBehaviour<SchoolModel>.Instance.mUserData.SchoolName,
            LeaderName = SingletonMonoBehaviour<CharacterModel>.Instance.GetLeader().GetName(),
            GameTime = SingletonMonoBehaviour<TimeModel>.Instance.GetShortChineseDate(),
            SaveTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
        };
        if (index < mUserData.SaveDataList.Count)
        {
            mUserData.SaveDataList[index] = data;
        }
        else
        {
            mUserData.SaveDataList.Add(data);
        }
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User);
    }
}
