/*
 * Drives the farm, forest, smithy and shop models through the panels and model calls that play
 * uses, then checks crops, dispatch records, inventory and shop stock after game time passes.
 * Build makes a finished building first; OpenFarm returns the panel that Plant and Dispatch click
 * through, and each of those picks the first crop or first character its button offers. Time moves
 * only through Frames, directly or through Minutes. Several tests write crop data or game tables
 * straight into the models to force a case, such as a growing crop or a certain random event.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>
/// J19 farm, J20 forest, J22 smithy, J25 shops.
/// </summary>
public class FarmTests : GameTest
{
    // A finished building registered with its model, as construction ends.
    private static int Build(int infoID)
    {
        // Adding the data is not enough alone: the status is set to Done and the new ID is added
        // to the model for that info ID, and the tests then hand the returned ID to GetFarmData,
        // ScheduleChr and the like.
        BuildingData data = BuildingModel.Instance.AddBuilding(infoID);
        data.BuildStatus = (int)CityBuildStatus.Done;
        BuildingModel.Instance.GetModel(infoID).AddBuilding(data.ID);
        return data.ID;
    }

    // Plays game minutes (TimeScale 60: one second a game minute).
    private static void Minutes(int minutes)
    {
        Frames(minutes, 1f);
    }

    private static PanelFarm OpenFarm(int farmID)
    {
        // The farm is opened through the building model and the panel fetched afterwards, so the
        // cast assumes this building opens the farm panel.
        BuildingModel.Instance.OpenBuildingUI(farmID);
        return (PanelFarm)UIManager.Instance.GetUniquePanel(PanelEnum.Farm);
    }

    private static void Plant(PanelFarm panel)
    {
        // The farm button opens the crop picker; its first list entry is clicked, so the crop
        // planted depends on that list's order and on which seeds are in the inventory.
        panel.Container["FarmBtn"].Button.onClick.Invoke();
        var select = UIManager.Instance.GetUniquePanel(PanelEnum.SelectCrop);
        select.Container[select.Container["CropList"].ItemList.GetItem(0)].Button.onClick.Invoke();
    }

    private static void Dispatch(PanelFarm panel)
    {
        panel.Container["DispatchBtn"].Button.onClick.Invoke();
        // Index 0 is the first character the picker offers; OK confirms the dispatch.
        var select = (PanelSelectCharacter)UIManager.Instance.GetUniquePanel(PanelEnum.SelectCharacter);
        select.OnChrSelected(0, true);
        select.OnOKBtnClick();
    }

    [Fact]
    public void FarmerSowsGrowsAndHarvestsIntoTheInventory()
    {
        Character chr = NewGameWithMember();
        int farmID = Build(0);
        // Two seeds: one goes into the field when the farmer starts (1 left, checked below) and
        // the other is sown again after the harvest (0 left).
        ItemModel.Instance.CreateItemInInventory("rice_seed", 2);
        PanelFarm panel = OpenFarm(farmID);
        Plant(panel);
        FieldData field = FarmModel.Instance.GetFarmData(farmID).FieldDataList[0];
        Assert.Equal((int)CropState.WaitSeeding, field.Crop.Status);
        // The first event check comes in game minutes, 2/3 of one to two intervals (1440) away.
        Assert.InRange(field.Crop.NextRandomEventCheckTime - TimeModel.Instance.TotalMinutes, 960, 1920);

        Minutes(2);
        Dispatch(panel);
        Assert.Equal(chr.ID, field.Crop.ChrID);
        Assert.Equal(1, panel.Container["ChrList"].ItemList.Count);
        // The seed is taken when the farmer is sent, before any sowing time has passed.
        Assert.Equal(1, ItemModel.Instance.GetInventoryItemAmount("rice_seed"));
        Assert.Equal(DispatchType.Cultivate, SchoolModel.Instance.GetWorkData(chr.ID).Dispatch);

        // Sown: the farmer is free again and the crop grows on game time alone.
        Minutes(40);
        Assert.Equal((int)CropState.Growing, field.Crop.Status);
        Assert.False(FarmModel.Instance.GetFarmData(farmID).DispatchedChrMap.ContainsKey(chr.ID));
        // 40 plus 260 minutes from sowing is enough for the crop to ripen with no farmer on it.
        Minutes(260);
        Assert.Equal((int)CropState.Riped, field.Crop.Status);

        // A second dispatch on a ripe crop harvests it; 40 minutes later the rice is in the
        // inventory.
        Dispatch(panel);
        Minutes(40);
        Assert.True(ItemModel.Instance.GetInventoryItemAmount("rice") > 0);
        // The last seed goes into the field for the next round.
        Assert.Equal((int)CropState.Seeding, field.Crop.Status);
        Assert.Equal(0, ItemModel.Instance.GetInventoryItemAmount("rice_seed"));

        // Rest sends the farmer home.
        panel.Container[panel.Container["ChrList"].ItemList.GetItem(0)]["RestBtn"].Button.onClick.Invoke();
        // ChrID -1 is the no-farmer value, the same one the other tests put into a hand-made crop.
        Assert.Equal(-1, field.Crop.ChrID);
        Assert.NotEqual(DispatchType.Cultivate, SchoolModel.Instance.GetWorkData(chr.ID).Schedule);
    }

    [Fact]
    public void PlantingOutOfSeasonIsRefused()
    {
        NewGameWithMember();
        int farmID = Build(0);
        // The season is written straight into the time data so planting runs out of season; the
        // assertion shows no crop was made at all.
        TimeModel.Instance.mUserData.Season = (int)Season.Winter;
        Plant(OpenFarm(farmID));
        Assert.Null(FarmModel.Instance.GetFarmData(farmID).FieldDataList[0].Crop);
    }

    [Fact]
    public void TwoFarmsGrowAtTheSpeedOfOne()
    {
        NewGameWithMember();
        int farm1 = Build(0), farm2 = Build(0);
        foreach (int id in new[] { farm1, farm2 })
        {
            // Hand-made growing crops with no farmer and no event, whose next event check is at
            // int.MaxValue so no event stops growth during the run.
            FarmModel.Instance.GetFarmData(id).FieldDataList[0].Crop = new CropData { ChrID = -1, Status = (int)CropState.Growing, WorkProgress = new float[5], EventType = RandomEvent.None, NextRandomEventCheckTime = int.MaxValue };
        }
        // Steps shorter than the farm's one-minute tick.
        Frames(400, 0.25f);
        // 400 frames of 0.25 s are 100 s, which is 100 game minutes, hence the range 90 to 110
        // around it.
        float grown = FarmModel.Instance.GetFarmData(farm1).FieldDataList[0].Crop.GrowedTime;
        Assert.InRange(grown, 90, 110);
        // Exact equality shows the second farm's crop advanced by the same amount from the same
        // frames as the first.
        Assert.Equal(grown, FarmModel.Instance.GetFarmData(farm2).FieldDataList[0].Crop.GrowedTime);
    }

    [Fact]
    public void ACropEventStopsGrowthUntilAFarmerResolvesIt()
    {
        Character chr = NewGameWithMember();
        int farmID = Build(0);
        FieldData field = FarmModel.Instance.GetFarmData(farmID).FieldDataList[0];
        // The event check time is left at its default, so the first check comes within the next
        // three minutes.
        field.Crop = new CropData { ChrID = -1, Status = (int)CropState.Growing, WorkProgress = new float[5], EventType = RandomEvent.None };
        // Weight 100 on the first event row makes that event the one chosen, which is why
        // EventType is then 0.
        FarmModel.Instance.mGameData.RandomEventTable[0].Weight = 100;
        Minutes(3);
        Assert.Equal(0, field.Crop.EventType);
        float grown = field.Crop.GrowedTime;
        Minutes(3);
        // While the event stands, three more minutes add nothing to GrowedTime, and the field
        // counts as one pending item.
        Assert.Equal(grown, field.Crop.GrowedTime);
        Assert.Equal(1, FarmModel.Instance.PendingCount);

        // Weight 0 keeps a second event from coming up after the farmer resolves the first.
        FarmModel.Instance.mGameData.RandomEventTable[0].Weight = 0;
        Assert.True(FarmModel.Instance.ScheduleChr(farmID, chr.ID));
        Minutes(40);
        Assert.Equal(RandomEvent.None, field.Crop.EventType);
        Assert.True(field.Crop.GrowedTime > grown);
        // Once the event is resolved the farmer leaves the field on his own.
        Assert.Equal(-1, field.Crop.ChrID);
    }

    [Fact]
    public void ALocustPlagueClearsTheFieldsAndLetsTheirFarmerGo()
    {
        Character chr = NewGameWithMember();
        int farmID = Build(0);
        FieldData field = FarmModel.Instance.GetFarmData(farmID).FieldDataList[0];
        field.Crop = new CropData { ChrID = -1, Status = (int)CropState.Riped, WorkProgress = new float[5], EventType = RandomEvent.None };
        Assert.True(FarmModel.Instance.ScheduleChr(farmID, chr.ID));
        // A chance of 1 with the plague time set to now makes the plague come within the next two
        // minutes.
        FarmModel.Instance.mGameData.LocustPlagueChance = 1;
        FarmModel.Instance.mUserData.NextLocustPlagueTime = TimeModel.Instance.TotalMinutes;
        Minutes(2);
        Assert.Null(field.Crop);
        // The plague frees the farmer in both records: the farm's dispatch map and the school's
        // schedule.
        Assert.False(FarmModel.Instance.GetFarmData(farmID).DispatchedChrMap.ContainsKey(chr.ID));
        Assert.NotEqual(DispatchType.Cultivate, SchoolModel.Instance.GetWorkData(chr.ID).Schedule);
    }

    [Fact]
    public void ExplorerWithFoodGathersAndComesBack()
    {
        Character chr = NewGameWithMember();
        // Sent by hand: the quarterly auto schedule leaves the member alone.
        ScheduleModel.Instance.GetScheduleData(chr.ID).Auto = false;
        int forestID = Build(15);
        ItemModel.Instance.CreateItemInInventory("rice", 1);
        ForestModel forest = ForestModel.Instance;
        // Inventory IDs under key 4 are turned into ItemData so Find can match by InfoID; a null
        // result here would be passed to the next call.
        ItemData rice = ItemModel.Instance.mUserData.InventoryDict[4].ConvertAll(ItemModel.Instance.GetItemDataByID).Find(i => i.InfoID == "rice");
        // Preparing food takes the rice out of the inventory (0 left) and ScheduleChr then hands
        // it to the explorer's work data.
        Assert.True(forest.FoodInventoryToPrepare(rice, 1));
        Assert.Equal(0, ItemModel.Instance.GetInventoryItemAmount("rice"));
        Assert.True(forest.ScheduleChr(forestID, chr.ID, "ForestArea0", new List<int> { 0 }));
        Assert.Single(forest.GetWorkData(chr.ID).FoodList);

        Minutes(300);
        // A full backpack brings the explorer back with the wood; the rice was eaten on the way.
        Assert.Null(forest.GetWorkData(chr.ID));
        // The wood brought back equals the backpack capacity, because a full backpack ends the
        // trip.
        Assert.Equal(forest.GetBackpackCapacity(), ItemModel.Instance.GetInventoryItemAmount("wood"));
        Assert.Equal(0, ItemModel.Instance.GetInventoryItemAmount("rice"));
        Assert.True(forest.GetAreaData("ForestArea0").ExploreProgress > 0);
    }

    [Fact]
    public void SmithForgesAWeaponIntoTheInventory()
    {
        Character chr = NewGameWithMember();
        int smithyID = Build(2);
        SmithyModel smithy = SmithyModel.Instance;
        Assert.True(smithy.ScheduleChr(smithyID, chr.ID));
        ItemModel.Instance.CreateItemInInventory("coal", 1);
        // The smithy screen sets up a sword and adds each blow to its part.
        SmithyData data = smithy.GetSmithyData(smithyID);
        data.EquipType = 3;
        data.Fired = true;
        data.PerfectForgeValue = 20;
        data.FirstMaterialMap["iron_ore"] = 2;
        EventDispatcher.AddListener<int, int>("Smithy.UpdatePart", (part, value) => data.PartValues[part] += value);

        // Adding coal uses up the single coal and sets MaxTemperature to 150.
        smithy.PerformOperation("AddCoal", data);
        Assert.Equal(0, ItemModel.Instance.GetInventoryItemAmount("coal"));
        Assert.Equal(150, data.MaxTemperature);
        for (int i = 0; i < 5; i++)
        {
            smithy.PerformOperation("Blast", data);
        }
        // Five blasts bring the fire to 100.
        Assert.Equal(100, data.CurrentTemperature);
        // Stamina is read before the three forge steps, so the drop shows they cost stamina.
        int stamina = chr.GetCurrentValue(CharacterPropertyType.Stamina);
        smithy.PerformOperation("ForgeTop", data);
        smithy.PerformOperation("ForgeMiddle", data);
        smithy.PerformOperation("ForgeBottom", data);
        Assert.True(chr.GetCurrentValue(CharacterPropertyType.Stamina) < stamina);
        // With PerfectForgeValue 20, each part the listener filled must reach at least 16.
        Assert.All(data.PartValues, v => Assert.True(v >= 16));

        smithy.FinishSmithing(data);
        // Finishing and then ending the smithing gives one sword from the two iron ore and clears
        // Fired for the next piece.
        smithy.OverSmithing(data, chr, "青锋", "");
        Assert.Equal(1, ItemModel.Instance.GetInventoryItemAmount("iron_sword"));
        Assert.False(data.Fired);
    }

    [Fact]
    public void ShopRestocksOnAQuarterUpToTheMaximumAmounts()
    {
        NewGameWithMember();
        ShopData shop = ShopModel.Instance.GetShopData("Blacksmith");
        List<int> before = new List<int>(shop.GoodsList);
        Assert.NotEmpty(before);
        // Money is zeroed first so the 1000 seen after the restock must come from the restock.
        shop.CurrentMoney = 0;
        // 25 frames of 60 s run 1500 game minutes.
        Frames(25, 60f);
        Assert.Equal(1000, shop.CurrentMoney);
        Assert.DoesNotContain(before[0], shop.GoodsList);
        // The old goods are not only dropped from the list; their item data is gone too.
        Assert.Null(ItemModel.Instance.GetItemDataByID(before[0]));

        // 1 to 2 seeds a restock: 2 comes up.
        bool max = false;
        for (int i = 0; i < 30 && !max; i++)
        {
            // A refresh time of 0 makes the next quarter broadcast restock at once; up to 30 tries
            // keep the random search bounded.
            shop.NextRefreshTime = 0;
            EventDispatcher.Broadcast("Time.OnQuarterChanged");
            max = shop.GoodsList.Exists(id => ItemModel.Instance.GetItemDataByID(id).InfoID == "rice_seed" && ItemModel.Instance.GetItemDataByID(id).Amount == 2);
        }
        Assert.True(max);
    }
}
