/// <summary>
/// The corpses that killed characters leave on the map, per save.
/// </summary>
public class CorpseModel : ModelBase<CorpseModel>
{
    /// <summary>
    /// Holds the corpse map and the next ID for the loaded save slot, and is null until
    /// LoadUserData runs.
    /// </summary>
    public CorpseUserData mUserData;

    public void Init(ILogService logService)
    {
        base.Init();
        mName = "Corpse";
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<int>("SaveGame", Save);
    }

    public void LoadUserData(int index)
    {
        // A slot without a corpse file starts with empty data, so IDs begin at 0.
        mUserData = Singleton<DataManager>.Instance.Load<CorpseUserData>(mName, DataType.User, index) ?? new CorpseUserData();
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    public CorpseData GenerateCorpse(int chrID)
    {
        // NextID++ hands out the current value and then advances it, giving IDs 0, 1, 2 and so on.
        // NextID is saved with the map, so IDs stay unique across loads and Add does not meet a
        // duplicate key.
        var corpse = new CorpseData { ID = mUserData.NextID++, ChrID = chrID, ChrName = CharacterModel.Instance.GetChrByID(chrID).GetName() };
        mUserData.CorpseDataMap.Add(corpse.ID, corpse);
        return corpse;
    }

    public CorpseData GetCorpseData(int id)
    {
        mUserData.CorpseDataMap.TryGetValue(id, out var corpse);
        return corpse;
    }

    /// <summary>
    /// Takes the head: it lies beside the corpse as an item that knows whose it was (a bounty
    /// asks for it). A corpse has one.
    /// </summary>
    public void Decapitate(CorpseData corpse, string locationID, string regionID)
    {
        // A second call returns here, so a corpse yields at most one head.
        if (corpse.Decapitated)
            return;
        corpse.Decapitated = true;
        string headInfoID = MapEntityModel.Instance.mGameData.headInfoID;
        using (ListPool<ItemData>.Block(out var itemList))
        using (ListPool<MapEntityData>.Block(out var entityList))
        {
            // One head item is generated from the configured head info ID. The map entity created
            // for it refers to the item by its ID and is placed at the given location and region.
            ItemModel.Instance.GenerateItemDataFromInfo(headInfoID, itemList, 1);
            var head = itemList[0];
            head.SelfMadeData = new SelfMadeData { Type = SelfMadeType.Head, CustomName = corpse.ChrName + "的首级", PartOfChrID = corpse.ChrID };
            MapEntityModel.Instance.CreateEntityData(headInfoID, 1, entityList, head.ID);
            MapModel.Instance.MoveEntity(locationID, regionID, entityList[0]);
        }
        // The map message is posted only when this happens where the player stands.
        if (MapModel.Instance.IsPlayerPosition(locationID, regionID))
            EventDispatcher.Broadcast(EventString.Map_AddMessage, "", corpse.ChrName + "的首级被取下。");
    }
}
