/*
 * Tracks one meditation slot per quiet-room building in user data, keyed by building ID;
 * LoadUserData must run before any other call, because every method reads mUserData. Init
 * registers the model with BuildingModel and subscribes to the game update, save and load events.
 * ScheduleChr seats a character and resets progress. GameUpdate then raises the progress by game
 * time, up to the chokepoint total. UnScheduleChr empties the room and tells the character and
 * building views.
 */
using System.Collections.Generic;

/// <summary>
/// Runs the quiet rooms: a member meditates on a martial skill, and the progress grows with game
/// time until it reaches the chokepoint's progress.
/// </summary>
public class QuietroomModel : ModelBase<QuietroomModel>, IBuildingModel
{
    private ILogService mLogService;
    public QuietroomUserData mUserData;

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Quietroom";
        BuildingModel.Instance.AddModel((int)BuildingType.QuietRoom, this);
        EventDispatcher.AddListener("GameUpdate", GameUpdate);
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
    }

    public void LoadUserData(int index)
    {
        mUserData = DataManager.Instance.Load<QuietroomUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            // With no saved data the map starts empty, and rooms appear only through AddBuilding.
            mUserData = new QuietroomUserData { QuietroomDataMap = new Dictionary<int, QuietroomData>() };
        }
    }

    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }

    public QuietroomData GetQuietroomData(int buildingID)
    {
        QuietroomData data;
        // Gives null for a building that was never added. Every caller except UnScheduleChr uses
        // the result directly, so it expects the building to exist.
        mUserData.QuietroomDataMap.TryGetValue(buildingID, out data);
        return data;
    }

    /// <summary>
    /// The member starts breaking through the chokepoint of the martial skill.
    /// </summary>
    public void ScheduleChr(int buildingID, int chrID, string martialID, int chokepointLevel)
    {
        QuietroomData data = GetQuietroomData(buildingID);
        // ChrID -1 marks an empty room, so a previous occupant is freed first, which also
        // broadcasts the update.
        if (data.ChrID != -1)
        {
            UnScheduleChr(buildingID, data.ChrID);
        }
        data.ChrID = chrID;
        data.MartialID = martialID;
        data.ChokepointLevel = chokepointLevel;
        data.Progress = 0;
        // Clears any other schedule of the character before CharacterModel records the
        // breakthrough dispatch at this building.
        ScheduleModel.Instance.UnScheduleChr(chrID);
        CharacterModel.Instance.ScheduleChr(chrID, (int)DispatchType.BreakThrough, buildingID);
        EventDispatcher.Broadcast("Quietroom.UpdateQuietroom", buildingID);
    }

    public void UnScheduleChr(int buildingID, int chrID)
    {
        QuietroomData data = GetQuietroomData(buildingID);
        // Only the current occupant is removed, so a chrID that doesn't match leaves the room as
        // it is. Progress is kept until the next ScheduleChr resets it.
        if (data != null && data.ChrID == chrID)
        {
            data.ChrID = -1;
            CharacterModel.Instance.UnScheduleChr(chrID);
            EventDispatcher.Broadcast("Quietroom.UpdateQuietroom", buildingID);
            EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
        }
    }

    private void GameUpdate()
    {
        foreach (var pair in mUserData.QuietroomDataMap)
        {
            QuietroomData data = pair.Value;
            if (data.ChrID == -1)
            {
                continue;
            }
            int total = MartialSkillModel.Instance.GetChokepointInfo(data.ChokepointLevel).Progress;
            if (data.Progress < total)
            {
                // The sum is capped at the total, so the broadcast fires once: with total 100,
                // progress 99.5 and delta 2, progress becomes 100, and on later ticks 100 < 100
                // fails.
                data.Progress = System.Math.Min(total, data.Progress + (float)TimeModel.Instance.DeltaGameTime);
                if (data.Progress >= total)
                {
                    EventDispatcher.Broadcast("Quietroom.UpdateQuietroom", data.ID);
                }
            }
        }
    }

    public void AddBuilding(int buildingID)
    {
        // Overwrites any existing entry for this ID, which drops its occupant and progress.
        mUserData.QuietroomDataMap[buildingID] = new QuietroomData { ID = buildingID, ChrID = -1 };
    }

    public void OnBuildingDestroyed(int buildingID)
    {
        UnScheduleChr(buildingID, GetQuietroomData(buildingID).ChrID);
    }

    public int GetChrCount(int buildingID)
    {
        return GetQuietroomData(buildingID).ChrID == -1 ? 0 : 1;
    }

    public string GetDispatchName(int buildingID, int chrID)
    {
        return CharacterModel.Instance.GetDispatchNameByType((int)SchoolModel.Instance.GetWorkData(chrID).Dispatch);
    }

    public void OnDiscipleQuitSchool(int buildingID, int chrID)
    {
        UnScheduleChr(buildingID, chrID);
    }

    public bool IsWorking(int buildingID)
    {
        return GetQuietroomData(buildingID).ChrID != -1;
    }
}
