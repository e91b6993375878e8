/*
 * Holds the item kinds loaded from game data and the item stacks the player owns, each stack keyed
 * by a running ID kept in the save. All stacks live in one map that is saved apart from the rest
 * of the user data. The inventory and backpack are per-type lists of stack IDs, so a stack belongs
 * to a list only through its ID. LoadGameData must run before LoadUserData, which sizes those
 * lists from the item types. New stacks come from NewItemData and are placed by MoveItem, which
 * merges and splits by MaxStack; TakeFromList and RemoveItem remove them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Items and money: the item kinds (game data, one folder per kind), the owned item stacks and the
/// school's inventory and the travelling backpack (user data), both lists of item IDs by item type.
/// </summary>
public class ItemModel : ModelBase<ItemModel>
{
    /// <summary>
    /// A kind's file sits at InfoPath + id + "/" + id, inside a folder named after the kind.
    /// </summary>
    private const string InfoPath = "Item/Info/";
    /// <summary>
    /// This is the save key for the stack map, which is stored apart from mUserData.
    /// </summary>
    private const string DataListName = "ItemDataList";

    private ILogService mLogService;
    public ItemGameData mGameData;
    public ItemUserData mUserData;
    public Dictionary<string, ItemInfo> mItemInfoMap = new Dictionary<string, ItemInfo>();
    /// <summary>
    /// Holds every owned stack by ID: stacks in the inventory or backpack, fresh ones from
    /// GenerateItemDataFromInfo, and dropped ones that map item entities look up through
    /// GetItemDataByID.
    /// </summary>
    private Dictionary<int, ItemData> mItemDataMap = new Dictionary<int, ItemData>();

    public void Init(ILogService logService)
    {
        mLogService = logService;
        mName = "Item";
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<int>("SaveGame", Save);
    }

    public void LoadGameData()
    {
        // On failure the method returns before clearing, so the kinds already loaded stay in
        // place.
        mGameData = DataManager.Instance.Load<ItemGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
            return;
        }
        mItemInfoMap.Clear();
        var idList = ListPool<string>.Get();
        DataManager.Instance.GetAllDirName(ref idList, InfoPath, DataType.Game);
        foreach (var id in idList)
        {
            var info = DataManager.Instance.Load<ItemInfo>(InfoPath + id + "/" + id, DataType.Game);
            if (info != null)
            {
                info.SetLanguageData(LocalizationManager.Instance.GetLanguageData((int)LocalizationType.Item, id));
                mItemInfoMap[id] = info;
            }
        }
        ListPool<string>.Recycle(idList);
    }

    public void LoadUserData(int index)
    {
        mUserData = DataManager.Instance.Load<ItemUserData>(mName, DataType.User, index);
        var dataList = DataManager.Instance.Load<ItemDataListUserData>(DataListName, DataType.User, index);
        // A missing stack file gives an empty map, whether or not the main user data loaded.
        mItemDataMap = dataList?.ItemDataMap ?? new Dictionary<int, ItemData>();
        if (mUserData == null)
        {
            // A new game starts NextItemID at 1, so stack IDs begin at 1.
            mUserData = new ItemUserData()
            {
                InventoryDict = new Dictionary<int, List<int>>(),
                BackpackDict = new Dictionary<int, List<int>>(),
                NextItemID = 1,
                InventoryBuildingID = -1,
            };
        }
        // Every item type has its list, as the backpack screens read them by type.
        for (int i = 0; i < mGameData.ItemTypeInfoList.Count; i++)
        {
            // Keys run from 0 to the type count minus one, so an item type value is also its index
            // in ItemTypeInfoList. Lists already in the save are kept as they are.
            if (!mUserData.InventoryDict.ContainsKey(i))
            {
                mUserData.InventoryDict[i] = new List<int>();
            }
            if (!mUserData.BackpackDict.ContainsKey(i))
            {
                mUserData.BackpackDict[i] = new List<int>();
            }
        }
    }

    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
        // The stack map is wrapped in its own user-data object and written for the same slot under
        // DataListName.
        DataManager.Instance.Save(DataListName, new ItemDataListUserData() { ItemDataMap = mItemDataMap }, DataType.User, index);
    }

    #region 物品信息
    public ItemInfo GetItemInfoByID(string infoID)
    {
        // This guard is needed because Dictionary.TryGetValue throws ArgumentNullException on a
        // null key.
        if (infoID == null)
        {
            return null;
        }
        mItemInfoMap.TryGetValue(infoID, out var info);
        return info;
    }
    public Dictionary<string, ItemInfo> GetAllItemInfoMap()
    {
        // This returns the live map, so changes a caller makes here change the model's kinds.
        return mItemInfoMap;
    }
    /// <summary>
    /// The item kinds by type, for the item pickers; -1 takes every type.
    /// </summary>
    public Dictionary<int, List<ItemInfo>> GetClassifiedItemInfoMap(int type = -1)
    {
        // A new map is built on each call, and types without any kind get no key. For example,
        // type 2 returns either an empty map or one with the single key 2.
        var map = new Dictionary<int, List<ItemInfo>>();
        foreach (var info in mItemInfoMap.Values)
        {
            if (type != -1 && info.Type != type)
            {
                continue;
            }
            if (!map.TryGetValue(info.Type, out var list))
            {
                list = new List<ItemInfo>();
                map[info.Type] = list;
            }
            list.Add(info);
        }
        return map;
    }
    public void GetItemInfosByType(ref List<ItemInfo> list, int type)
    {
        // Matches are appended to the caller's list without clearing it first.
        foreach (var info in mItemInfoMap.Values)
        {
            if (info.Type == type)
            {
                list.Add(info);
            }
        }
    }
    public void SaveItemInfo(string infoID)
    {
        var info = GetItemInfoByID(infoID);
        if (info != null)
        {
            // The kind is written back to the same game-data path it was loaded from, along with
            // its language data.
            DataManager.Instance.Save(InfoPath + infoID + "/" + infoID, info, DataType.Game);
            LocalizationManager.Instance.SaveLanguageData((int)LocalizationType.Item, infoID, info.GetLanguageData());
        }
    }
    public List<ItemTypeInfo> GetItemTypeInfoList()
    {
        return mGameData.ItemTypeInfoList;
    }
    public ItemTypeInfo GetItemTypeInfo(int type)
    {
        // Type indexes the list directly, so a value outside the list throws.
        return mGameData.ItemTypeInfoList[type];
    }
    public SubItemTypeInfo GetSubItemTypeInfo(int subType)
    {
        return mGameData.SubItemTypeInfoList[subType];
    }
    public ItemQualityInfo GetQualityInfo(int quality)
    {
        // The clamp keeps any quality in range: with 5 infos, quality 7 reads index 4 and -1 reads
        // index 0.
        return mGameData.QualityInfos[Mathf.Clamp(quality, 0, mGameData.QualityInfos.Length - 1)];
    }
    public EquipmentTypeInfo GetEquipmentTypeInfo(int equipType)
    {
        return mGameData.equipmentTypeInfos[equipType];
    }
    public string GetPropertyName(string propName)
    {
        return LocalizationManager.Instance.GetText(mGameData.PropertyNameMap[propName]);
    }
    /// <summary>
    /// A quality drawn by the qualities' weights.
    /// </summary>
    public int RandomQuality()
    {
        int total = 0;
        foreach (var info in mGameData.QualityInfos)
        {
            total += info.Weight;
        }
        // Example: weights 60, 30, 10 give a total of 100. A roll of 75 goes to 15 after the first
        // weight and to -15 after the second, so quality 1 is returned. If all weights are 0, the
        // roll is 0, never drops below 0, and the method falls through to 0.
        int roll = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < mGameData.QualityInfos.Length; i++)
        {
            roll -= mGameData.QualityInfos[i].Weight;
            if (roll < 0)
            {
                return i;
            }
        }
        return 0;
    }
    public int CalcMaxDurability(int tenacity, float factor)
    {
        // The result is at least 1: tenacity 10 with factor 0.05 gives 0.5, which casts to 0 and
        // is raised to 1.
        return Mathf.Max(1, (int)(tenacity * factor));
    }
    public int CalcWeaponAtk(int weight, int quality, int equipType)
    {
        // Example: weight 10, a first exchange of 2 and an AtkFactor of 1.5 give 30; a quality
        // factor of 1.2 then gives 36, truncated toward zero.
        float atk = weight * mGameData.WeightExchanges[0] * GetEquipmentTypeInfo(equipType).AtkFactor;
        return (int)(atk * GetQualityInfo(quality).GetEffectFactor(QualityEffect.WeaponAttack));
    }
    public int CalcWeaponRequiredLvli(int weight)
    {
        return (int)(weight * mGameData.WeightExchanges[1]);
    }
    public string GetItemNameWithUnitByInfo(ItemInfo info, int amount)
    {
        // The parts are joined with no separator: amount, then unit name, then kind name.
        return amount + GetUnitName(info.GetProperty(ItemProperty.ItemUnit)) + info.GetName();
    }
    public string GetItemNameWithUnitByDataID(int itemID, int amount)
    {
        var itemData = GetItemDataByID(itemID);
        return amount + GetUnitName(itemData.GetProperty(ItemProperty.ItemUnit)) + itemData.GetName();
    }
    private string GetUnitName(int unit)
    {
        // A negative unit means the kind has no unit, so an empty string is used.
        return unit < 0 ? string.Empty : LocalizationManager.Instance.GetText(mGameData.ItemUnitInfos[unit].NameID);
    }
    #endregion

    #region 钱
    public int GetMoney()
    {
        return mUserData.Money;
    }
    public void AddMoney(int amount)
    {
        // A negative amount subtracts from the money total.
        mUserData.Money += amount;
    }
    public string GetMoneyName()
    {
        return GetItemInfoByID(mGameData.MoneyID).GetName();
    }
    public string GetMoneyText(int amount)
    {
        return GetItemNameWithUnitByInfo(GetItemInfoByID(mGameData.MoneyID), amount);
    }
    #endregion

    #region 物品数据
    public ItemData GetItemDataByID(int itemID)
    {
        // An unknown ID gives null.
        mItemDataMap.TryGetValue(itemID, out var itemData);
        return itemData;
    }
    /// <summary>
    /// Makes new stacks of the kind, each at most MaxStack, and adds them to list; they are in no
    /// inventory yet. A quality of -1 leaves the kind's.
    /// </summary>
    public void GenerateItemDataFromInfo(string infoID, List<ItemData> list, int amount = 1, int quality = -1)
    {
        var info = GetItemInfoByID(infoID);
        if (info == null)
        {
            mLogService.LogError("找不到物品:" + infoID);
            return;
        }
        // A MaxStack below 1 counts as 1, so each pass takes at least one and the loop ends.
        // Example: amount 25 with MaxStack 10 makes stacks of 10, 10 and 5. An amount of 0 or less
        // makes none.
        int maxStack = Mathf.Max(1, info.MaxStack);
        while (amount > 0)
        {
            var itemData = NewItemData(infoID, Mathf.Min(amount, maxStack));
            amount -= itemData.Amount;
            if (info.Type == (int)ItemType.Equipment)
            {
                // For equipment, quality -1 uses quality 0's durability factor, yet no Quality
                // property is written.
                var qualityInfo = GetQualityInfo(Mathf.Max(quality, 0));
                int maxDurability = CalcMaxDurability(info.GetProperty(ItemProperty.Tenacity), qualityInfo.GetEffectFactor(QualityEffect.WeaponDurability));
                itemData.SetProperty(ItemProperty.MaxDurability, maxDurability);
                itemData.SetProperty(ItemProperty.Durability, maxDurability);
            }
            if (quality >= 0)
            {
                itemData.SetProperty(ItemProperty.Quality, quality);
            }
            list.Add(itemData);
        }
    }
    /// <summary>
    /// A new stack copying the given one (amount, properties, crafted data).
    /// </summary>
    public ItemData GenerateItemDataFromData(ItemData source)
    {
        var itemData = NewItemData(source.InfoID, source.Amount);
        if (source.Properties != null)
        {
            // The copy gets its own property dictionary, so editing one stack's entries leaves the
            // other's unchanged.
            itemData.Properties = new Dictionary<string, int>(source.Properties);
        }
        itemData.SelfMadeData = source.SelfMadeData;
        return itemData;
    }
    private ItemData NewItemData(string infoID, int amount)
    {
        // The post-increment gives the stack the current counter and advances the counter.
        // RemoveItem never lowers it, so an ID is never handed out twice in a save.
        var itemData = new ItemData() { ID = mUserData.NextItemID++, InfoID = infoID, Amount = amount };
        mItemDataMap[itemData.ID] = itemData;
        return itemData;
    }
    public void RemoveItem(int itemID)
    {
        // Only the map entry goes; callers must take the ID out of its inventory or backpack list
        // themselves.
        mItemDataMap.Remove(itemID);
    }

    /// <summary>
    /// Moves amount of the stack from sourceList (the list that holds it, or null) into destList,
    /// filling stacks of the same kind there first; an emptied stack is removed.
    /// </summary>
    public void MoveItem(ItemData itemData, int amount, List<int> sourceList, List<int> destList)
    {
        var info = GetItemInfoByID(itemData.InfoID);
        // The amount is clamped to what the stack holds and subtracted up front; the merge and
        // placing steps below then share out the moved part.
        amount = Mathf.Min(amount, itemData.Amount);
        itemData.Amount -= amount;
        // Crafted stacks (SelfMadeData set) and kinds with MaxStack of 1 or less never merge into
        // existing stacks.
        if (info.MaxStack > 1 && itemData.SelfMadeData == null)
        {
            foreach (int id in destList)
            {
                var stack = GetItemDataByID(id);
                // The check stack != itemData stops a stack already in destList from merging into
                // itself.
                if (amount > 0 && stack != itemData && stack.InfoID == itemData.InfoID && stack.SelfMadeData == null && stack.Amount < info.MaxStack)
                {
                    int add = Mathf.Min(amount, info.MaxStack - stack.Amount);
                    stack.Amount += add;
                    amount -= add;
                }
            }
        }
        while (amount > 0)
        {
            ItemData stack;
            // Example with MaxStack 10 and an empty destination: moving a whole stack of 25
            // empties it, so the first pass moves that stack itself holding 10. The second pass
            // finds its amount at 10, not 0, so it copies it for another 10, and a third copy
            // takes 5.
            if (itemData.Amount == 0)
            {
                // The emptied stack itself moves over.
                sourceList?.Remove(itemData.ID);
                stack = itemData;
            }
            else
            {
                stack = GenerateItemDataFromData(itemData);
            }
            // Max(1, MaxStack) keeps stack sizes positive for kinds without a stack limit.
            stack.Amount = Mathf.Min(amount, Mathf.Max(1, info.MaxStack));
            amount -= stack.Amount;
            destList.Add(stack.ID);
        }
        // A stack that was fully merged into others is discarded. Example: moving all 8 of a stack
        // into a destination holding 7, with MaxStack 10, merges 3. The stack then moves over
        // itself holding 5, so it is kept.
        if (itemData.Amount == 0 && !destList.Contains(itemData.ID))
        {
            sourceList?.Remove(itemData.ID);
            RemoveItem(itemData.ID);
        }
    }
    #endregion

    #region 仓库
    public void CreateItemInInventory(string infoID, int amount)
    {
        // The pooled list goes back to the pool when the using block ends.
        using (ListPool<ItemData>.Block(out var list))
        {
            GenerateItemDataFromInfo(infoID, list, amount);
            foreach (var itemData in list)
            {
                AddInventoryItem(itemData, itemData.Amount);
            }
        }
    }
    /// <summary>
    /// Puts amount of a stack that is in no list into the inventory.
    /// </summary>
    public void AddInventoryItem(ItemData itemData, int amount)
    {
        var info = GetItemInfoByID(itemData.InfoID);
        // Money is not kept as a stack: the amount joins the money total, and the stack leaves the
        // map once it is empty.
        if (info.CheckAttributes(ItemInfoAttributes.IsMoney))
        {
            AddMoney(amount);
            itemData.Amount -= amount;
            if (itemData.Amount <= 0)
            {
                RemoveItem(itemData.ID);
            }
            return;
        }
        // A null source list means the stack sits in no list yet.
        MoveItem(itemData, amount, null, mUserData.InventoryDict[info.Type]);
        EventDispatcher.Broadcast("Inventory.OnInventoryChanged", info.Type);
    }
    public int GetInventoryItemAmount(string infoID)
    {
        var info = GetItemInfoByID(infoID);
        if (info == null)
        {
            return 0;
        }
        int amount = 0;
        // This sums every stack of the kind, since one kind can span several stacks in its type
        // list.
        foreach (int id in mUserData.InventoryDict[info.Type])
        {
            var itemData = GetItemDataByID(id);
            if (itemData.InfoID == infoID)
            {
                amount += itemData.Amount;
            }
        }
        return amount;
    }
    /// <summary>
    /// Takes amount of the kind from the inventory's stacks; fails, taking nothing, when less is held.
    /// </summary>
    public bool ConsumeInventoryItemByInfoID(string infoID, int amount)
    {
        // The total is checked first so that a shortfall returns false before any stack changes.
        if (GetInventoryItemAmount(infoID) < amount)
        {
            return false;
        }
        var list = mUserData.InventoryDict[GetItemInfoByID(infoID).Type];
        // The walk goes backwards because TakeFromList may remove the current entry, and the later
        // stacks are drawn first. Example: stacks of 5 then 3, taking 6: the 3-stack is removed
        // and the 5-stack drops to 2.
        for (int i = list.Count - 1; i >= 0 && amount > 0; i--)
        {
            var itemData = GetItemDataByID(list[i]);
            if (itemData.InfoID == infoID)
            {
                int take = Mathf.Min(amount, itemData.Amount);
                amount -= take;
                TakeFromList(itemData, take, list);
            }
        }
        EventDispatcher.Broadcast("Inventory.OnInventoryChanged", GetItemInfoByID(infoID).Type);
        return true;
    }
    public bool ConsumeInventoryItemByDataID(int itemID, int amount)
    {
        var itemData = GetItemDataByID(itemID);
        // An unknown ID or too small a stack fails with nothing changed; taking the whole stack
        // removes it from the list and the map.
        if (itemData == null || itemData.Amount < amount)
        {
            return false;
        }
        int type = GetItemInfoByID(itemData.InfoID).Type;
        TakeFromList(itemData, amount, mUserData.InventoryDict[type]);
        EventDispatcher.Broadcast("Inventory.OnInventoryChanged", type);
        return true;
    }
    public void TakeFromList(ItemData itemData, int amount, List<int> list)
    {
        itemData.Amount -= amount;
        // An emptied stack leaves both the list and the stack map.
        if (itemData.Amount <= 0)
        {
            list.Remove(itemData.ID);
            RemoveItem(itemData.ID);
        }
    }
    /// <summary>
    /// Whether the inventory holds every material of the recipe.
    /// </summary>
    public bool CheckRecipeMaterial(int recipeID)
    {
        foreach (var pair in RecipeModel.Instance.GetRecipeInfoByID(recipeID).Materials)
        {
            // Each material is checked on its own against one make of the recipe.
            if (GetInventoryItemAmount(pair.Key) < pair.Value)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Takes the materials of count makes of the recipe from the inventory.
    /// </summary>
    public void SynthetizeItem(int recipeID, int count)
    {
        foreach (var pair in RecipeModel.Instance.GetRecipeInfoByID(recipeID).Materials)
        {
            // Each consume either takes all of its material or none of it. The results are not
            // checked, so a short material is skipped while the others are still taken.
            ConsumeInventoryItemByInfoID(pair.Key, pair.Value * count);
        }
    }
    /// <summary>
    /// The total held of the inventory's items of a resource type, with the amount of each kind.
    /// </summary>
    public int GetResourceDetail(int resourceType, Dictionary<string, int> itemDict)
    {
        int total = 0;
        // Results accumulate into the caller's itemDict without clearing it.
        foreach (var pair in mUserData.InventoryDict)
        {
            foreach (int id in pair.Value)
            {
                var itemData = GetItemDataByID(id);
                if (GetItemInfoByID(itemData.InfoID).GetProperty(ItemProperty.ResourceType) == resourceType)
                {
                    itemDict.TryGetValue(itemData.InfoID, out int amount);
                    itemDict[itemData.InfoID] = amount + itemData.Amount;
                    total += itemData.Amount;
                }
            }
        }
        return total;
    }
    /// <summary>
    /// Orders item IDs by their kinds' type, then sub type, then kind.
    /// </summary>
    public int ItemSortByType(int itemID1, int itemID2)
    {
        // This fits List.Sort's comparison; both IDs must be in the stack map, since their data is
        // read without a null check.
        var info1 = GetItemInfoByID(GetItemDataByID(itemID1).InfoID);
        var info2 = GetItemInfoByID(GetItemDataByID(itemID2).InfoID);
        if (info1.Type != info2.Type)
        {
            return info1.Type.CompareTo(info2.Type);
        }
        if (info1.SubType != info2.SubType)
        {
            return info1.SubType.CompareTo(info2.SubType);
        }
        // Ordinal comparison gives the same order whatever the culture.
        return string.CompareOrdinal(info1.ID, info2.ID);
    }
    #endregion

    #region 背包
    /// <summary>
    /// The leader's load.
    /// </summary>
    public int MaxBackpackLoad
    {
        // The value is read from the leader's current MaxLoad on every access.
        get { return CharacterModel.Instance.GetLeader().GetCurrentValue(CharacterPropertyType.MaxLoad); }
    }
    public int CurrentBackpackLoad
    {
        get
        {
            int load = 0;
            foreach (var pair in mUserData.BackpackDict)
            {
                foreach (int id in pair.Value)
                {
                    var itemData = GetItemDataByID(id);
                    // Negative weights count as 0, and each stack adds weight times amount. For
                    // example, weight 2 with amount 5 adds 10.
                    load += Mathf.Max(0, itemData.GetProperty(ItemProperty.Weight)) * itemData.Amount;
                }
            }
            return load;
        }
    }
    public void CreateItemInBackpack(string infoID, int amount)
    {
        using (ListPool<ItemData>.Block(out var list))
        {
            GenerateItemDataFromInfo(infoID, list, amount);
            foreach (var itemData in list)
            {
                // Created items skip the load check, so the backpack can end up over its load.
                TryAddBackpackItem(itemData, itemData.Amount, false);
            }
        }
    }
    /// <summary>
    /// Puts amount of a stack that is in no list into the backpack; with checkLoad, fails when it
    /// would carry more than the backpack's load.
    /// </summary>
    public bool TryAddBackpackItem(ItemData itemData, int amount, bool checkLoad, bool notify = true)
    {
        var info = GetItemInfoByID(itemData.InfoID);
        // Example: a load of 40 against a maximum of 50, adding 4 of weight 3, would reach 52, so
        // the call fails with nothing moved.
        if (checkLoad && CurrentBackpackLoad + Mathf.Max(0, itemData.GetProperty(ItemProperty.Weight)) * amount > MaxBackpackLoad)
        {
            return false;
        }
        MoveItem(itemData, amount, null, mUserData.BackpackDict[info.Type]);
        if (notify)
        {
            EventDispatcher.Broadcast("Inventory.OnBackpackChanged", info.Type);
        }
        return true;
    }
    public bool ConsumeBackpackItemByDataID(int itemID, int amount, bool notify)
    {
        var itemData = GetItemDataByID(itemID);
        if (itemData == null || itemData.Amount < amount)
        {
            return false;
        }
        int type = GetItemInfoByID(itemData.InfoID).Type;
        TakeFromList(itemData, amount, mUserData.BackpackDict[type]);
        if (notify)
        {
            EventDispatcher.Broadcast("Inventory.OnBackpackChanged", type);
        }
        return true;
    }
    /// <summary>
    /// Drops amount of a backpack stack at the map location, as item entities.
    /// </summary>
    public void DropItemInMap(ItemData itemData, int amount, string locationID, string regionID, bool notify)
    {
        int type = GetItemInfoByID(itemData.InfoID).Type;
        var dropped = itemData;
        // A partial drop splits off a copy holding the dropped amount and leaves the rest in the
        // backpack.
        if (amount < itemData.Amount)
        {
            dropped = GenerateItemDataFromData(itemData);
            dropped.Amount = amount;
            itemData.Amount -= amount;
        }
        else
        {
            // A full drop takes the ID out of the backpack but keeps the stack in the map, because
            // the map entity refers to it by ID.
            mUserData.BackpackDict[type].Remove(itemData.ID);
        }
        using (ListPool<MapEntityData>.Block(out var entityList))
        {
            // The dropped stack's ID is passed on, and each created entity is placed at the
            // location and region.
            MapEntityModel.Instance.CreateEntityData(dropped.InfoID, dropped.Amount, entityList, dropped.ID);
            foreach (var entityData in entityList)
            {
                MapModel.Instance.MoveEntity(locationID, regionID, entityData);
            }
        }
        if (notify)
        {
            EventDispatcher.Broadcast("Inventory.OnBackpackChanged", type);
        }
    }
    #endregion
}
