/*
 * End-to-end tests of start-up, saved data, events and the new-game, main-screen and build flows.
 * They are driven through the GameTest helpers (StartGame, NewGame, Frames) and by clicking panel
 * buttons with null pointer data, as a player would. Results are read back from the singletons:
 * GlobalManager, DataManager, EventDispatcher, the models and UIManager. A listener is always
 * registered before the action that raises its event, so it sees that broadcast.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void GameStartLoadsDataAndCreatesTheRoots()
    {
        bool loaded = false;
        // Registered before StartGame, so the GameDataLoaded broadcast sent during start-up
        // reaches it.
        EventDispatcher.AddListener("GameDataLoaded", () => loaded = true);

        StartGame();

        Assert.True(loaded);
        Assert.Equal(GlobalState.DataLoaded, GlobalManager.Instance.mGlobalState);
        Assert.NotNull(GameObject.Find("UIRoot"));
        // GameObject.Find returns only active objects, so BattleRoot is searched with
        // FindObjectsOfType(true), which also returns inactive ones.
        Assert.Contains(Object.FindObjectsOfType<Transform>(true), t => t.name == "BattleRoot");
    }

    [Fact]
    public void DataManagerRoundTripsGameAndUserDataPerSlot()
    {
        var data = DataManager.Instance;
        // Game data is saved without a slot; the user data below goes to slot 1.
        data.Save("Test/Game", new Dictionary<int, List<int>> { { 3, new List<int> { 7 } } }, DataType.Game);
        data.Save("Test/User", new GlobalStateHolder { State = GlobalState.DataLoaded }, DataType.User, 1);

        Assert.Equal(7, data.Load<Dictionary<int, List<int>>>("Test/Game", DataType.Game)[3][0]);
        Assert.Equal(GlobalState.DataLoaded, data.Load<GlobalStateHolder>("Test/User", DataType.User, 1).State);
        // Slot 2 holds no copy of the user data, so Load must return null rather than throw.
        Assert.Null(data.Load<GlobalStateHolder>("Test/User", DataType.User, 2));

        var dirs = new List<string>();
        // GetAllDirName fills dirs through the ref with the folder names under the empty root of
        // user slot 1.
        data.GetAllDirName(ref dirs, "", DataType.User, 1);
        Assert.Equal(new[] { "Test" }, dirs);
        data.DeleteData("Test/User", DataType.User, 1);
        // After DeleteData the same load returns null, as for a slot that never had it.
        Assert.Null(data.Load<GlobalStateHolder>("Test/User", DataType.User, 1));
    }

    [Fact]
    public void EventDispatcherDeliversTypedBroadcastsUntilRemoved()
    {
        var heard = new List<string>();
        // The delegate is kept in a variable so that the same instance can be handed to
        // RemoveListener.
        System.Action<int, string> listener = (i, s) => heard.Add(i + s);
        EventDispatcher.AddListener("Test.Event", listener);

        EventDispatcher.Broadcast("Test.Event", 1, "a");
        // One string does not match the int-and-string listener, so this broadcast must not reach
        // it and must not throw.
        EventDispatcher.Broadcast("Test.Event", "wrong types");
        EventDispatcher.RemoveListener("Test.Event", listener);
        EventDispatcher.Broadcast("Test.Event", 2, "b");

        Assert.Equal(new[] { "1a" }, heard);
    }

    [Fact]
    public void StartOnTheTitleMakesANewSchoolFreshEvenWhenASaveExists()
    {
        var steps = new List<string>();
        // Both step listeners append to the same list, so the assertion checks their order as well
        // as their presence.
        EventDispatcher.AddListener("NewGameStepOne", () => steps.Add("one"));
        EventDispatcher.AddListener("NewGameStepTwo", () => steps.Add("two"));

        var leader = NewGame("青云门", "张三");

        Assert.Equal(new[] { "one", "two" }, steps);
        Assert.Equal("hero", leader.InfoID);
        Assert.Equal("张三", leader.GetName());
        // The surname is the first character of the leader's name.
        Assert.Equal("张", SchoolModel.Instance.mUserData.LeaderSurname);
        Assert.Equal(new List<int> { leader.ID }, CharacterModel.Instance.mUserData.PlayerChrIDList);
        // The map's new-game step put the leader in the party.
        Assert.Contains(leader.ID, MapModel.Instance.GetPlayerChrIDList());
        Assert.False(UIManager.Instance.GetUniquePanel(PanelEnum.Login).isOpen);

        // Saved in a new slot, the row names the school and its leader.
        var archieve = UIManager.Instance.OpenUnique(PanelEnum.Archieve, ArchieveType.Save);
        // Clicking NewBtn with null event data saves into a new slot.
        archieve.Container["NewBtn"].Button.OnPointerClick(null);
        archieve = UIManager.Instance.OpenUnique(PanelEnum.Archieve, ArchieveType.Load);
        // GetItem returns the row's Transform, and the panel's container indexes by it to reach
        // the row's named children.
        var row = archieve.Container[archieve.Container["DataList"].ItemList.GetItem(0)];
        // The row's School text joins the school name and the leader name with a hyphen.
        Assert.Equal("青云门-张三", row["School"].TextMeshProUGUI.text);

        // A second new game reads no slot: the money and the member saved in slot 0 are not there.
        ItemModel.Instance.AddMoney(500);
        CharacterModel.Instance.AddPlayerChr(CharacterModel.Instance.AddChrFromInfo("farmer"));
        // Written to slot 0, which the new game below must not read back.
        EventDispatcher.Broadcast("SaveGame", 0);
        UIManager.Instance.OpenUnique(PanelEnum.Login).Container["StartBtn"].Button.OnPointerClick(null);
        var create = UIManager.Instance.GetUniquePanel(PanelEnum.CreateSchool);
        // OK is clicked without editing any field of the new-school screen.
        create.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.Single(CharacterModel.Instance.mUserData.PlayerChrIDList);
        Assert.Equal(0, ItemModel.Instance.GetMoney());
    }

    [Fact]
    public void MainScreenButtonsOpenTheirScreens()
    {
        NewGame();
        var ui = UIManager.Instance;
        var main = ui.GetUniquePanel(PanelEnum.Main);
        Assert.True(main.isOpen);
        // Money is added here so that the resource-detail screen's stock text can be checked
        // against "30".
        ItemModel.Instance.AddMoney(30);

        // Each main-screen button is paired with the panel it must open, and the button name is
        // the assertion message that shows which pair failed.
        foreach (var (button, panel) in new[] { ("BackpackBtn", PanelEnum.Backpack), ("ScheduleBtn", PanelEnum.Schedule),
            ("SaveBtn", PanelEnum.Archieve), ("BuildBtn", PanelEnum.CityBuildSelect) })
        {
            main.Container[button].Button.OnPointerClick(null);
            Assert.True(ui.GetUniquePanel(panel).isOpen, button);
        }
        // The save button opens the save screen in save mode, where the new-slot button is shown.
        Assert.True(ui.GetUniquePanel(PanelEnum.Archieve).Container["NewBtn"].Active);
        // The first resource row is the money.
        var resources = main.Container["ResourceList"].ItemList;
        // The list has one row fewer than the ResourceType.Count value.
        Assert.Equal((int)ResourceType.Count - 1, resources.Count);
        main.Container[resources.GetItem(0)].Button.OnPointerClick(null);
        Assert.Equal("30", ui.GetUniquePanel(PanelEnum.ResourceDetail).Container["StockText"].TextMeshProUGUI.text);
    }

    [Fact]
    public void BuildMenuRefusesAPickWithoutMoneyOrMaterialAndLaysOutAPaidSite()
    {
        NewGame();
        var ui = UIManager.Instance;
        var main = ui.GetUniquePanel(PanelEnum.Main);
        var prompt = ui.GetUniquePanel(PanelEnum.Prompt);
        var items = ItemModel.Instance;
        // The farm (first by SortID) costs 100 money and 10 iron ore.
        string Pick()
        {
            // Pick opens the build menu, clicks its first row, reads the prompt that pops up,
            // confirms it and returns the text it read.
            main.Container["BuildBtn"].Button.OnPointerClick(null);
            var menu = ui.GetUniquePanel(PanelEnum.CityBuildSelect);
            var row = menu.Container[menu.Container["BuildingList"].ItemList.GetItem(0)];
            Assert.Equal("农场", row["Name"].TextMeshProUGUI.text);
            row.Button.OnPointerClick(null);
            // Ten frames let the prompt appear before its text is read.
            Frames(10);
            string shown = prompt.Container["Content"].TextMeshProUGUI.text;
            prompt.Container["ConfirmBtn"].Button.OnPointerClick(null);
            // Twenty frames let the prompt close before the next Pick opens the menu again.
            Frames(20);
            return shown;
        }

        // With neither money nor ore, the refusal names the money first.
        Assert.StartsWith(items.GetMoneyName() + "不足", Pick());
        items.AddMoney(100);
        items.CreateItemInInventory("iron_ore", 9);
        // With the money paid and 9 of the 10 ore, the refusal now names the ore.
        Assert.Contains(items.GetItemInfoByID("iron_ore").GetName() + "不足", Pick());
        // Neither refused pick created a building.
        Assert.Empty(BuildingModel.Instance.GetAllBuildingData());

        items.CreateItemInInventory("iron_ore", 1);
        Pick();
        // The costs are taken exactly: money falls from 100 to 0 and ore from 10 to 0.
        Assert.Equal(0, items.GetMoney());
        Assert.Equal(0, items.GetInventoryItemAmount("iron_ore"));
        var site = Assert.Single(BuildingModel.Instance.GetAllBuildingData().Values);
        // A paid site starts in the Building status.
        Assert.Equal((int)CityBuildStatus.Building, site.BuildStatus);
        Assert.False(ui.GetUniquePanel(PanelEnum.CityBuildSelect).isOpen);
        // The site is a row of the main screen, opening the construction screen.
        var rows = main.Container["BuildingList"].ItemList;
        main.Container[rows.GetItem(0)].Button.OnPointerClick(null);
        Assert.True(ui.GetUniquePanel(PanelEnum.BuildingConstruction).isOpen);
    }

    [Fact]
    public void BuildingNeedsRoomUnderItsMaxCountAndWhatItReliesOn()
    {
        NewGame();
        var model = BuildingModel.Instance;
        ItemModel.Instance.AddMoney(1000);
        ItemModel.Instance.CreateItemInInventory("iron_ore", 100);
        var stope = model.GetBuildingInfoByID(1);
        // The stope's info (ID 1) is changed in memory so that it relies on building 0 and on a
        // tech flag.
        stope.RelyBuildings = new[] { 0 };
        stope.RelyTechFlags.Add("farm_irrigation");

        // With no farm built, the refusal names the farm.
        Assert.Contains("农场", model.GetBuildRefusal(1));
        var farm = model.AddBuilding(0);
        // A second farm is refused at the maximum count of one.
        Assert.Equal("农场最多只能建造1座", model.GetBuildRefusal(0));
        // A farm still under construction is not yet there to rely on.
        Assert.Contains("农场", model.GetBuildRefusal(1));
        farm.BuildStatus = (int)CityBuildStatus.Finished;
        // Once the farm is finished, only the missing technique blocks the stope.
        Assert.Equal("尚未掌握建造所需的技艺", model.GetBuildRefusal(1));
        TechnologyModel.Instance.BoolDict["farm_irrigation"].completed = true;
        // A null refusal means the building may be built.
        Assert.Null(model.GetBuildRefusal(1));
    }

    /// <summary>
    /// A minimal type that lets user data be saved and loaded in the round-trip test.
    /// </summary>
    public class GlobalStateHolder
    {
        public GlobalState State;
    }
}
