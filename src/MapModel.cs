/*
 * Loads the map config and every map file on the LoadGameData event, then the player's position on
 * LoadUserData, and saves that position on SaveGame. Init must run first, because it subscribes
 * these handlers. mMapDataDict holds each MapInfo by location ID, and it is what GetMapInfo and
 * GetRegionInfo look up. Region entity lists are emptied on every load, and in this class only
 * MoveEntity fills them. MoveTo changes the player's location and region, carries the followers
 * along through MoveEntity, broadcasts map events and fires the enter-map and move triggers. The
 * editor members reload and save single maps, and rename or move regions while rewriting the exits
 * of all loaded maps.
 */
using System.Collections.Generic;

/// <summary>
/// The world map: every map with its regions, the player's position and state on it, movement,
/// ship and cart transfers, and the editor's load and save of the maps.
/// </summary>
public class MapModel : ModelBase<MapModel>
{
    /// <summary>
    /// Null if the game data failed to load; LoadGameData then returns before touching the map
    /// dictionaries.
    /// </summary>
    public MapGameData mGameData;
    /// <summary>
    /// Null until LoadUserData runs; only IsPlayerPosition checks for that.
    /// </summary>
    public MapUserData mUserData;
    /// <summary>
    /// Keyed by location ID, which is also the map's file name under MapInfoDir.
    /// </summary>
    public Dictionary<string, MapInfo> mMapDataDict = new Dictionary<string, MapInfo>();
    /// <summary>
    /// Region IDs of each map where spawned entities may be placed.
    /// </summary>
    public Dictionary<string, List<string>> mSpawnPositionMap = new Dictionary<string, List<string>>();
    /// <summary>
    /// Cleared by MoveTo and LoadUserData.
    /// </summary>
    public MapEntityData InteractingEntity;
    /// <summary>
    /// The entities that attack the player, handed to the battle.
    /// </summary>
    public List<MapEntityData> mPlayerEnemyList = new List<MapEntityData>();
    public int mCompetePlayerChrID;
    /// <summary>
    /// Flags where Idle only stands alone; AddState drops it and RemoveState restores it.
    /// </summary>
    private MapPlayerState mState = MapPlayerState.Idle;
    /// <summary>
    /// The map last loaded by LoadMapByEditor; after LoadGameData it is the last map in the file
    /// list.
    /// </summary>
    private string mEditorLocationID;
    private ILogService mLogService;

    /// <summary>
    /// A map's file is this folder plus its location ID.
    /// </summary>
    private const string MapInfoDir = "Map/MapInfo/";

    public MapPlayerState CurrentState
    {
        get { return mState; }
    }

    /// <summary>
    /// Sets the log service and mName, which names the config file and the save entry, then
    /// subscribes the load, save and new-game handlers.
    /// </summary>
    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Map/Map";
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("NewGameStepOne", NewGameStepOne);
    }

    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<MapGameData>(mName, DataType.Game);
        // On failure nothing is cleared, so the maps from an earlier load stay.
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
            return;
        }
        mMapDataDict.Clear();
        mSpawnPositionMap.Clear();
        // The pooled list goes back to ListPool when the block ends.
        using (ListPool<string>.Block(out var mapIDList))
        {
            // Each file name in the folder is taken as a location ID.
            Singleton<DataManager>.Instance.GetAllFileName(ref mapIDList, MapInfoDir, DataType.Game);
            foreach (var mapID in mapIDList)
            {
                // Also sets mEditorLocationID each time.
                LoadMapByEditor(mapID);
                // A copy of the map's region IDs, so later edits of one collection do not change
                // the other.
                mSpawnPositionMap[mapID] = new List<string>(mMapDataDict[mapID].RegionDataDict.Keys);
            }
        }
    }

    public void LoadUserData(int index)
    {
        // index is the save slot.
        mUserData = Singleton<DataManager>.Instance.Load<MapUserData>(mName, DataType.User, index);
        // No save in that slot: start fresh at the start region, which needs the game data and
        // maps already loaded.
        if (mUserData == null)
        {
            mUserData = new MapUserData();
            PlaceAtStart();
        }
        // Region entity lists are emptied, so nothing from the previous game stays in them.
        foreach (var mapInfo in mMapDataDict.Values)
        {
            foreach (var regionInfo in mapInfo.RegionDataDict.Values)
                regionInfo.EntityIDList.Clear();
        }
        // Run-time state from a previous game is reset.
        mState = MapPlayerState.Idle;
        InteractingEntity = null;
        mPlayerEnemyList.Clear();
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// A new game starts at the start region of the start map, with the leader (once there is one)
    /// in the party.
    /// </summary>
    private void NewGameStepOne()
    {
        PlaceAtStart();
        // -1 means there is no leader yet; Contains keeps the leader from being listed twice.
        int leaderID = CharacterModel.Instance.mUserData.LeaderChrID;
        if (leaderID != -1 && !mUserData.DispatchedChrIDList.Contains(leaderID))
            mUserData.DispatchedChrIDList.Add(leaderID);
    }

    private void PlaceAtStart()
    {
        mUserData.LocationID = mGameData.StartLocationID;
        // GetMapInfo gives null when the start map was not loaded, and this line then throws.
        mUserData.RegionID = GetMapInfo(mGameData.StartLocationID).StartRegionID;
    }

    public MapInfo GetMapInfo(string locationID)
    {
        MapInfo mapInfo = null;
        // A null ID would make TryGetValue throw, so it gives a null result instead.
        if (locationID != null)
            mMapDataDict.TryGetValue(locationID, out mapInfo);
        return mapInfo;
    }

    public Dictionary<string, MapInfo> GetAllMapDatas()
    {
        return mMapDataDict;
    }

    public RegionInfo GetRegionInfo(string locationID, string regionID)
    {
        RegionInfo regionInfo = null;
        var mapInfo = GetMapInfo(locationID);
        // A null region ID gives a null result, as a null location does.
        if (mapInfo != null && regionID != null)
            mapInfo.RegionDataDict.TryGetValue(regionID, out regionInfo);
        return regionInfo;
    }

    /// <summary>
    /// A region of the map the editor has loaded.
    /// </summary>
    public RegionInfo GetRegionInfo(string regionID)
    {
        return GetRegionInfo(mEditorLocationID, regionID);
    }

    public bool IsPlayerPosition(string locationID, string regionID)
    {
        // False before user data is loaded.
        return mUserData != null && mUserData.LocationID == locationID && mUserData.RegionID == regionID;
    }

    public bool IsShownOnMap(string locationID, string regionID)
    {
        var regionInfo = GetRegionInfo(locationID, regionID);
        return regionInfo != null && regionInfo.IsShownOnMap;
    }

    public List<int> GetPlayerChrIDList()
    {
        // The saved list itself, so changes made by callers go into the save.
        return mUserData.DispatchedChrIDList;
    }

    public void AddState(MapPlayerState state)
    {
        // Example: from Idle, AddState(Attacked) gives (Idle | Attacked) & ~Idle, which is
        // Attacked alone.
        mState = (mState | state) & ~MapPlayerState.Idle;
    }

    public void RemoveState(MapPlayerState state)
    {
        // When the last flag goes the state falls back to Idle; Attacked minus Attacked is 0, so
        // the state becomes Idle.
        mState &= ~state;
        if (mState == 0)
            mState = MapPlayerState.Idle;
    }

    /// <summary>
    /// Moves the player (and the followers) to the region. isTransfer marks a jump rather than a
    /// walk through an exit, which plays no move animation.
    /// </summary>
    public void MoveTo(string locationID, string regionID, bool isTransfer)
    {
        // An unknown target is logged and nothing changes.
        if (GetRegionInfo(locationID, regionID) == null)
        {
            mLogService.LogError("找不到地区：" + locationID + "-" + regionID);
            return;
        }
        InteractingEntity = null;
        // Compared before the position is overwritten; it is true only when the location changes.
        bool enterMap = mUserData.LocationID != locationID;
        mUserData.LocationID = locationID;
        mUserData.RegionID = regionID;
        // Followers go to the same region; IDs with no entity data are skipped.
        var followerList = MapEntityModel.Instance.GetFollowerList();
        if (followerList != null)
        {
            foreach (var entityID in followerList)
            {
                var entityData = MapEntityModel.Instance.GetEntityData(entityID);
                if (entityData != null)
                    MoveEntity(locationID, regionID, entityData);
            }
        }
        // Only a walk plays the move animation; the map update is broadcast either way.
        if (!isTransfer)
            EventDispatcher.Broadcast(Events.Map.PlayerMoveAnim);
        EventDispatcher.Broadcast(Events.Map.UpdateMapOnMove);
        // One pooled context, with the leader as trigger player, serves both triggers and is then
        // given back to the pool.
        var context = ContextModel.Instance.GetContext();
        context.SetObjectArg(ContextArgType.TriggerPlayer, CharacterModel.Instance.GetLeader());
        // The enter-map trigger fires before the move trigger.
        if (enterMap)
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.EnterMapnEvent, context);
        TriggerModel.Instance.TriggerEvent(CustomFunctionType.PlayerMoveEvent, context);
        ContextModel.Instance.Recycle(context);
    }

    /// <summary>
    /// A ship transfer is a MoveTo jump with no move animation.
    /// </summary>
    public void TransferByShip(string locationID, string regionID)
    {
        MoveTo(locationID, regionID, true);
    }

    /// <summary>
    /// A cart transfer is the same jump as a ship transfer.
    /// </summary>
    public void TransferByCart(string locationID, string regionID)
    {
        MoveTo(locationID, regionID, true);
    }

    /// <summary>
    /// Takes the entity out of its region and puts it into the given one.
    /// </summary>
    public void MoveEntity(string locationID, string regionID, MapEntityData entityData)
    {
        // The old region comes from the entity's position before it changes; an entity with no
        // position has none.
        var oldRegion = GetRegionInfo(entityData.LocationID, entityData.RegionID);
        if (oldRegion != null)
            oldRegion.EntityIDList.Remove(entityData.ID);
        // The entity is hidden from the view only when it was in the player's region.
        if (IsPlayerPosition(entityData.LocationID, entityData.RegionID))
            EventDispatcher.Broadcast(Events.Map.ShowEntity, entityData.ID, false);
        entityData.LocationID = locationID;
        entityData.RegionID = regionID;
        // An entity made during play starts where it is first put, as Init does for placed ones.
        if (entityData.OriginLocationID == null)
        {
            entityData.OriginLocationID = locationID;
            entityData.OriginRegionID = regionID;
        }
        // The target region must exist; otherwise GetRegionInfo returns null and the next line
        // throws.
        var regionInfo = GetRegionInfo(locationID, regionID);
        // Contains keeps an entity moved into its own region from being listed twice.
        if (!regionInfo.EntityIDList.Contains(entityData.ID))
            regionInfo.EntityIDList.Add(entityData.ID);
        if (IsPlayerPosition(locationID, regionID))
            EventDispatcher.Broadcast(Events.Map.ShowEntity, entityData.ID, true);
    }

    #region Editor
    /// <summary>
    /// (Re)loads a map from its file; the editor then works on it.
    /// </summary>
    public void LoadMapByEditor(string locationID)
    {
        // The map file must exist, since mapInfo is used without a check.
        var mapInfo = Singleton<DataManager>.Instance.Load<MapInfo>(MapInfoDir + locationID, DataType.Game);
        // Entity lists are not taken from the file; they are filled at run time.
        foreach (var regionInfo in mapInfo.RegionDataDict.Values)
            regionInfo.EntityIDList.Clear();
        // SetLanguageData creates empty text blocks for regions that have none.
        mapInfo.SetLanguageData(Singleton<LocalizationManager>.Instance.GetLanguageData((int)LocalizationType.Map, locationID));
        // Replaces any earlier load of the same map, so its unsaved edits are lost.
        mMapDataDict[locationID] = mapInfo;
        mEditorLocationID = locationID;
    }

    public void SaveMapByEditor(string locationID)
    {
        var mapInfo = GetMapInfo(locationID);
        // The map and its texts are saved as separate files.
        Singleton<DataManager>.Instance.Save(MapInfoDir + locationID, mapInfo, DataType.Game);
        Singleton<LocalizationManager>.Instance.SaveLanguageData((int)LocalizationType.Map, locationID, mapInfo.GetLanguageData());
    }

    public void SaveByEditor()
    {
        // Saves only the map config, not the single maps.
        Singleton<DataManager>.Instance.Save(mName, mGameData, DataType.Game);
    }

    /// <summary>
    /// A new region under the first free number, with empty texts.
    /// </summary>
    public RegionInfo CreateRegionInfo(string locationID)
    {
        var mapInfo = GetMapInfo(locationID);
        // Counts up from the region count to the first unused number; with regions "0", "1" and
        // "3", Count is 3, "3" is taken, so the new ID is "4".
        int id = mapInfo.RegionDataDict.Count;
        while (mapInfo.RegionDataDict.ContainsKey(id.ToString()))
            id++;
        var regionInfo = new RegionInfo { ID = id.ToString() };
        mapInfo.RegionDataDict.Add(regionInfo.ID, regionInfo);
        // Empty Name and Desc keys, so the region's texts exist before they are filled in.
        var languageData = new LanguageData { ID = regionInfo.ID, Type = (int)LocalizationType.Map, Map = new Dictionary<string, string>(), ChildMap = new Dictionary<string, LanguageData>() };
        languageData.SetText("Name", string.Empty);
        languageData.SetText("Desc", string.Empty);
        // Put in the map's language data, so SaveMapByEditor writes it.
        mapInfo.GetLanguageData().ChildMap[regionInfo.ID] = languageData;
        regionInfo.SetLanguageData(languageData);
        return regionInfo;
    }

    /// <summary>
    /// Renames a region and every exit of every map that leads to it; false if the new ID is taken.
    /// </summary>
    public bool SetRegionID(string locationID, string srcID, string targetID)
    {
        var mapInfo = GetMapInfo(locationID);
        // Fails before anything changes when the target is empty or taken, or the source is
        // unknown.
        if (string.IsNullOrEmpty(targetID) || mapInfo.RegionDataDict.ContainsKey(targetID) || !mapInfo.RegionDataDict.TryGetValue(srcID, out var regionInfo))
            return false;
        // The key and the region's own ID change together, so they stay equal.
        mapInfo.RegionDataDict.Remove(srcID);
        regionInfo.ID = targetID;
        mapInfo.RegionDataDict[targetID] = regionInfo;
        var childMap = mapInfo.GetLanguageData().ChildMap;
        // The region's texts move to the new key when it has any.
        if (childMap.TryGetValue(srcID, out var languageData))
        {
            childMap.Remove(srcID);
            languageData.ID = targetID;
            childMap[targetID] = languageData;
        }
        if (mapInfo.StartRegionID == srcID) mapInfo.StartRegionID = targetID;
        if (mapInfo.MapCenterID == srcID) mapInfo.MapCenterID = targetID;
        // Exits in all loaded maps that led to the old ID now lead to the new one.
        RedirectExits(locationID, srcID, locationID, targetID);
        // Entities in the renamed region follow it.
        foreach (var entityData in MapEntityModel.Instance.GetEditorAllEntityDataMap().Values)
        {
            if (entityData.LocationID == locationID && entityData.RegionID == srcID)
                entityData.RegionID = targetID;
        }
        return true;
    }

    /// <summary>
    /// Moves a region, with its texts, into another map; exits leading to it follow.
    /// </summary>
    public void CutRegionToOtherMap(string locationID, string regionID, string targetMapID)
    {
        var mapInfo = GetMapInfo(locationID);
        var targetMap = GetMapInfo(targetMapID);
        // Does nothing when the target map is the same map, is unknown, or already has a region
        // with this ID.
        if (locationID == targetMapID || targetMap == null || targetMap.RegionDataDict.ContainsKey(regionID))
            return;
        // The region must exist in the source map, or the indexer throws.
        var regionInfo = mapInfo.RegionDataDict[regionID];
        mapInfo.RegionDataDict.Remove(regionID);
        targetMap.RegionDataDict[regionID] = regionInfo;
        // The region must also have a text block, or the indexer throws.
        var languageData = mapInfo.GetLanguageData().ChildMap[regionID];
        mapInfo.GetLanguageData().ChildMap.Remove(regionID);
        targetMap.GetLanguageData().ChildMap[regionID] = languageData;
        // The region keeps its ID; only the location of the exits leading to it changes.
        RedirectExits(locationID, regionID, targetMapID, regionID);
        // Both maps are saved at once, so the move does not wait for a separate save.
        SaveMapByEditor(locationID);
        SaveMapByEditor(targetMapID);
    }

    /// <summary>
    /// Goes through every exit of every loaded map; maps not in mMapDataDict are not changed.
    /// </summary>
    private void RedirectExits(string locationID, string regionID, string targetLocationID, string targetRegionID)
    {
        foreach (var mapInfo in mMapDataDict.Values)
        {
            foreach (var region in mapInfo.RegionDataDict.Values)
            {
                foreach (var exitInfo in region.ExitInfoList)
                {
                    if (exitInfo.LocationID == locationID && exitInfo.RegionID == regionID)
                    {
                        exitInfo.LocationID = targetLocationID;
                        exitInfo.RegionID = targetRegionID;
                    }
                }
            }
        }
    }
    #endregion
}
