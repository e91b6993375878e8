/*
 * Keeps, for each house building, the list of character IDs living there, and registers itself
 * with BuildingModel under the house building type. Init must run before anything else. It
 * registers the model and subscribes Save and LoadUserData to the save and load events, so the
 * house map is replaced from the chosen slot on each load and written back on each save. Adding or
 * destroying a building creates or empties a house's member list, and member lookups scan every
 * house.
 */
using System.Collections.Generic;

/// <summary>
/// One house and the members who live in it.
/// </summary>
public class HouseData
{
    public int ID;
    public List<int> ChrList;
}

public class HouseUserData
{
    public Dictionary<int, HouseData> HouseDataMap;
}

/// <summary>
/// Runs the houses where the members live.
/// </summary>
public class HouseModel : ModelBase<HouseModel>, IBuildingModel
{
    private ILogService mLogService;
    public HouseUserData mUserData;

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        // mName is the key Save and LoadUserData use for this model's user data.
        mName = "House";
        BuildingModel.Instance.AddModel((int)BuildingType.House, this);
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
    }

    public void LoadUserData(int index)
    {
        mUserData = DataManager.Instance.Load<HouseUserData>(mName, DataType.User, index);
        // With no saved houses for the slot, this starts from an empty map, so lookups and
        // AddBuilding always have a dictionary to work on.
        if (mUserData == null)
        {
            mUserData = new HouseUserData { HouseDataMap = new Dictionary<int, HouseData>() };
        }
    }

    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// The house the member lives in, or null.
    /// </summary>
    public HouseData GetHouseByChrID(int chrID)
    {
        // This is a linear scan in dictionary order that returns the first house whose list holds
        // the ID.
        foreach (var pair in mUserData.HouseDataMap)
        {
            if (pair.Value.ChrList.Contains(chrID))
            {
                return pair.Value;
            }
        }
        return null;
    }

    public void AddBuilding(int buildingID)
    {
        // Assigning by index replaces any house already stored under this ID with one that has no
        // members.
        mUserData.HouseDataMap[buildingID] = new HouseData { ID = buildingID, ChrList = new List<int>() };
    }

    public void OnBuildingDestroyed(int buildingID)
    {
        // The house entry is kept and only its members are dropped, so GetChrCount gives 0
        // afterwards. An unknown ID throws KeyNotFoundException here, in GetChrCount and in
        // OnDiscipleQuitSchool.
        mUserData.HouseDataMap[buildingID].ChrList.Clear();
    }

    public void UnScheduleChr(int buildingID, int chrID)
    {
        CharacterModel.Instance.UnScheduleChr(chrID);
    }

    public int GetChrCount(int buildingID)
    {
        return mUserData.HouseDataMap[buildingID].ChrList.Count;
    }

    public string GetDispatchName(int buildingID, int chrID)
    {
        return CharacterModel.Instance.GetDispatchNameByType((int)SchoolModel.Instance.GetWorkData(chrID).Dispatch);
    }

    public void OnDiscipleQuitSchool(int buildingID, int chrID)
    {
        mUserData.HouseDataMap[buildingID].ChrList.Remove(chrID);
    }

    public bool IsWorking(int buildingID)
    {
        return false;
    }
}
