/*
 * Plays each finished building's screen through its buttons: a building is added, its construction
 * is completed on a game update, its screen is opened as the main screen opens it, and then rows
 * and buttons are clicked while the panel's texts and the model data behind them are checked. Each
 * test starts from the local NewGame, which turns off the auto schedule for the member it adds so
 * that dispatching by hand sticks. PickFirst answers the character screen that a dispatch button
 * opens. Frames moves game time between clicks, so later asserts depend on how many frames run and
 * how long each one is.
 */
using System.Linq;
using Xunit;

/// <summary>
/// The building screens BuildingModel.OpenBuildingUI opens for a finished smithy, forest and
/// escort agency, each played through its buttons.
/// </summary>
public class BuildingScreenTests : GameTest
{
    /// <summary>
    /// Called with no arguments, this method is chosen over GameTest.NewGame, so every test here
    /// gets the farmer member rather than the leader.
    /// </summary>
    private static Character NewGame()
    {
        Character chr = NewGameWithMember();
        // Sent by hand: the quarterly auto schedule leaves the member alone.
        ScheduleModel.Instance.GetScheduleData(chr.ID).Auto = false;
        return chr;
    }

    // Construction ends on the next game update, and the building's screen opens as the main screen opens it.
    private static PanelBase OpenBuilt(int infoID, PanelEnum panel)
    {
        BuildingData data = BuildingModel.Instance.AddBuilding(infoID);
        // Progress is set straight to the info's total so that a single update is enough to
        // complete the building. Without the frame that follows, the screen would open on a
        // building still under construction.
        data.BuildProgress = BuildingModel.Instance.GetBuildingInfoByID(infoID).TotalProgress;
        Frames(1);
        BuildingModel.Instance.OpenBuildingUI(data.ID);
        // The screen is fetched by its unique panel id once OpenBuildingUI has opened it. Callers
        // then read it only through Container.
        return UIManager.Instance.GetUniquePanel(panel);
    }

    /// <summary>
    /// Invokes onClick directly, so the button's listeners run without a pointer event and without
    /// an interactable check.
    /// </summary>
    private static void Click(TransformContainer c, string name) => c[name].Button.onClick.Invoke();

    /// <summary>
    /// Gets the list's item transform at the index and wraps it through the panel's Container, so
    /// the row's named children are reached the same way as the panel's own.
    /// </summary>
    private static TransformContainer Row(PanelBase panel, string list, int index) => panel.Container[panel.Container[list].ItemList.GetItem(index)];

    // The character screen opened by a dispatch button: the first member after the leader, OK.
    private static void PickFirst()
    {
        var select = (PanelSelectCharacter)UIManager.Instance.GetUniquePanel(PanelEnum.SelectCharacter);
        // True turns the selection on, and the OK call that follows confirms it.
        select.OnChrSelected(1, true);
        select.OnOKBtnClick();
    }

    [Fact]
    public void EscortOrderIsDispatchedFromTheAgencyAndPaidOnArrival()
    {
        Character chr = NewGame();
        PanelBase panel = OpenBuilt((int)BuildingType.EscortAgency, PanelEnum.EscortAgency);
        // Takes the largest building ID to be the agency just added.
        EscortAgencyData data = EscortAgencyModel.Instance.GetEscortAgencyData(BuildingModel.Instance.GetAllBuildingData().Keys.Max());
        Assert.Equal(3, panel.Container["OrderList"].ItemList.Count);
        Assert.Equal("10/10/10", panel.Container["ManPowerText"].TextMeshProUGUI.text);

        OrderData order = data.SelectableOrderMap[0];
        // Dispatching moves order 0 from the offers to the started list: three offers drop to two,
        // and the first manpower figure drops from 10 to 8.
        Click(Row(panel, "OrderList", 0), "DispatchBtn");
        PickFirst();
        Assert.Equal(chr.ID, order.ChrID);
        Assert.Equal(2, panel.Container["OrderList"].ItemList.Count);
        Assert.Equal(chr.GetName(), Row(panel, "StartedOrderList", 0)["Name"].TextMeshProUGUI.text);
        Assert.Equal("8/10/10", panel.Container["ManPowerText"].TextMeshProUGUI.text);

        int money = ItemModel.Instance.GetMoney();
        // At one game minute per real second, each 24 * 60 second frame is a game day, which is
        // enough for the escort to arrive and pay.
        Frames(2, 24 * 60f);
        Assert.Equal(0, panel.Container["StartedOrderList"].ItemList.Count);
        Assert.True(ItemModel.Instance.GetMoney() > money);
        Assert.Equal(ItemModel.Instance.GetMoneyText(data.TotalMoney), panel.Container["TotalMoneyText"].TextMeshProUGUI.text);
        Assert.Equal("10/10/10", panel.Container["ManPowerText"].TextMeshProUGUI.text);

        // Manpower lost on the road is bought back one at a time.
        data.OwnedManPower = 9;
        money = ItemModel.Instance.GetMoney();
        Click(panel.Container, "PurchaseManPowerBtn");
        // Each click costs BaseManPowerPrice and buys one unit, so the second click takes 9 back
        // to 10.
        Assert.Equal(money - EscortAgencyModel.Instance.mGameData.BaseManPowerPrice, ItemModel.Instance.GetMoney());
        Click(panel.Container, "PurchaseManPowerBtn");
        Assert.Equal(10, data.OwnedManPower);
    }

    [Fact]
    public void ExplorerSentWithFoodEatsOnTheWayAndBringsTheGoodsBack()
    {
        Character chr = NewGame();
        ItemModel.Instance.CreateItemInInventory("rice", 2);
        PanelBase panel = OpenBuilt((int)BuildingType.Forest, PanelEnum.Forest);
        Assert.Equal(1, panel.Container["AreaList"].ItemList.Count);
        // Each AddBtn moves one rice from the food list to the packed list. After two clicks the
        // food row is gone.
        Click(Row(panel, "FoodList", 0), "AddBtn");
        Click(Row(panel, "FoodList", 0), "AddBtn");
        Assert.Equal(2, panel.Container["PrepareFoodList"].ItemList.Count);
        Assert.Equal(0, panel.Container["FoodList"].ItemList.Count);

        Click(panel.Container, "DispatchBtn");
        PickFirst();
        Assert.Equal(0, panel.Container["PrepareFoodList"].ItemList.Count);
        // Once dispatched, the packed food leaves the packed list and shows as 2 on the worker's
        // row.
        Assert.Equal("2", Row(panel, "WorkerList", 0)["Food"].TextMeshProUGUI.text);
        // Hunger is lowered by 50 so that eating has room to raise it.
        chr.ChangeStatRawValue(CharacterPropertyType.Hunger, -50);
        int hunger = chr.GetCurrentValue(CharacterPropertyType.Hunger);

        // On reaching the forest the explorer eats one of the rice packed (it restores 30).
        Frames(30, 1f);
        Assert.Equal("1", Row(panel, "WorkerList", 0)["Food"].TextMeshProUGUI.text);
        Assert.Equal(hunger + 30, chr.GetCurrentValue(CharacterPropertyType.Hunger));

        // Called back after a first gathering: the goods and the rice left come home.
        Frames(60, 1f);
        Assert.NotEqual("0", Row(panel, "WorkerList", 0)["Backpack"].TextMeshProUGUI.text);
        // The backpack is summed before recall, because BackBtn clears the work data that the
        // backpack lives in.
        int goods = 0;
        foreach (int itemID in ForestModel.Instance.GetWorkData(chr.ID).Backpack)
            goods += ItemModel.Instance.GetItemDataByID(itemID).Amount;
        Click(Row(panel, "WorkerList", 0), "BackBtn");
        Assert.Equal(0, panel.Container["WorkerList"].ItemList.Count);
        Assert.Null(ForestModel.Instance.GetWorkData(chr.ID));
        // Of the two rice, one was eaten and the other came home.
        Assert.Equal(1, ItemModel.Instance.GetInventoryItemAmount("rice"));
        // The goods counted are wood, meat and linen, and their inventory total must equal the
        // backpack sum taken before recall.
        Assert.Equal(goods, ItemModel.Instance.GetInventoryItemAmount("wood") + ItemModel.Instance.GetInventoryItemAmount("meat") + ItemModel.Instance.GetInventoryItemAmount("linen"));
        Assert.Equal("1", Row(panel, "FoodList", 0)["Amount"].TextMeshProUGUI.text);
    }

    [Fact]
    public void SmithForgesAWeaponThroughTheSmithyScreen()
    {
        Character chr = NewGame();
        ItemModel.Instance.CreateItemInInventory("iron_ore", 6);
        ItemModel.Instance.CreateItemInInventory("coal", 1);
        PanelBase panel = OpenBuilt((int)BuildingType.Smithy, PanelEnum.Smithy);
        // Takes the largest building ID to be the smithy just added.
        SmithyData data = SmithyModel.Instance.GetSmithyData(BuildingModel.Instance.GetAllBuildingData().Keys.Max());
        Assert.Equal(3, data.EquipType);

        // Nothing is done without a smith.
        Click(panel.Container, "FireBtn");
        // With no smith, FireBtn leaves the fire unlit and only sets this message.
        Assert.Equal("<color=#ffff00>还没有安排铁匠</color>", panel.Container["MessageText"].TextMeshProUGUI.text);
        Click(panel.Container, "SmithBtn");
        PickFirst();
        Assert.Equal(chr.GetName(), panel.Container["SmithName"].TextMeshProUGUI.text);
        // The chosen smith is recorded as a Smith dispatch in the school's work data.
        Assert.Equal(DispatchType.Smith, SchoolModel.Instance.GetWorkData(chr.ID).Dispatch);

        // Five ores, the most the forge takes: each forge value 3 makes a perfect part of 15.
        for (int i = 0; i < 6; i++)
        {
            // Six clicks against a limit of five: the sixth is refused, so one ore stays in the
            // inventory and the count reads 5/5.
            Click(Row(panel, "MaterialList", 0), "AddBtn");
        }
        Assert.Equal(1, ItemModel.Instance.GetInventoryItemAmount("iron_ore"));
        Assert.Equal("5/5 0/3", panel.Container["MaterialCountText"].TextMeshProUGUI.text);
        Assert.Equal(15, data.PerfectForgeValue);

        // Coal (the first operation), lighting, a blast (the second), then blows on each part
        // (the fourth to sixth) until it reaches 80% of perfect.
        Row(panel, "OperationList", 0).Button.onClick.Invoke();
        Assert.Equal("0", panel.Container["CoalText"].TextMeshProUGUI.text);
        Click(panel.Container, "FireBtn");
        Assert.True(data.Fired);
        Row(panel, "OperationList", 1).Button.onClick.Invoke();
        // The blast raises the temperature to 20 out of 150.
        Assert.Equal("20/150", panel.Container["TemperatureText"].TextMeshProUGUI.text);
        int stamina = chr.GetCurrentValue(CharacterPropertyType.Stamina);
        for (int part = 0; part < 3; part++)
        {
            // The loop runs on the live part value rather than a fixed number of blows, stopping
            // once the value reaches 12, which is 80% of 15.
            while (data.PartValues[part] < 12)
            {
                Row(panel, "OperationList", 3 + part).Button.onClick.Invoke();
            }
        }
        // Blowing costs the smith stamina.
        Assert.True(chr.GetCurrentValue(CharacterPropertyType.Stamina) < stamina);
        Assert.Equal($"{data.PartValues[0]}/15", Row(panel, "PartList", 0)["Value"].TextMeshProUGUI.text);

        // FinishBtn only opens the naming editor. OverBtn then makes the item and puts the fire
        // out.
        Click(panel.Container, "FinishBtn");
        Assert.True(panel.Container["EditRoot"].Active);
        panel.Container["NameInput"].TMP_InputField.text = "青锋";
        Click(panel.Container, "OverBtn");
        // The new equipment is the last ID in the inventory's equipment list.
        ItemData sword = ItemModel.Instance.GetItemDataByID(ItemModel.Instance.mUserData.InventoryDict[(int)ItemType.Equipment].Last());
        Assert.Equal("iron_sword", sword.InfoID);
        Assert.Equal("青锋", sword.SelfMadeData.CustomName);
        Assert.Equal(10, sword.GetProperty("Weight"));
        Assert.False(data.Fired);
        Assert.False(panel.Container["EditRoot"].Active);
    }
}
