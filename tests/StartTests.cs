using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void GameStartLoadsDataAndCreatesTheRoots()
    {
        bool loaded = false;
        EventDispatcher.AddListener("GameDataLoaded", () => loaded = true);

        StartGame();

        Assert.True(loaded);
        Assert.Equal(GlobalState.DataLoaded, GlobalManager.Instance.mGlobalState);
        Assert.NotNull(GameObject.Find("UIRoot"));
        Assert.Contains(Object.FindObjectsOfType<Transform>(true), t => t.name == "BattleRoot");
    }

    [Fact]
    public void DataManagerRoundTripsGameAndUserDataPerSlot()
    {
        var data = DataManager.Instance;
        data.Save("Test/Game", new Dictionary<int, List<int>> { { 3, new List<int> { 7 } } }, DataType.Game);
        data.Save("Test/User", new GlobalStateHolder { State = GlobalState.DataLoaded }, DataType.User, 1);

        Assert.Equal(7, data.Load<Dictionary<int, List<int>>>("Test/Game", DataType.Game)[3][0]);
        Assert.Equal(GlobalState.DataLoaded, data.Load<GlobalStateHolder>("Test/User", DataType.User, 1).State);
        Assert.Null(data.Load<GlobalStateHolder>("Test/User", DataType.User, 2));

        var dirs = new List<string>();
        data.GetAllDirName(ref dirs, "", DataType.User, 1);
        Assert.Equal(new[] { "Test" }, dirs);
        data.DeleteData("Test/User", DataType.User, 1);
        Assert.Null(data.Load<GlobalStateHolder>("Test/User", DataType.User, 1));
    }

    [Fact]
    public void EventDispatcherDeliversTypedBroadcastsUntilRemoved()
    {
        var heard = new List<string>();
        System.Action<int, string> listener = (i, s) => heard.Add(i + s);
        EventDispatcher.AddListener("Test.Event", listener);

        EventDispatcher.Broadcast("Test.Event", 1, "a");
        EventDispatcher.Broadcast("Test.Event", "wrong types");
        EventDispatcher.RemoveListener("Test.Event", listener);
        EventDispatcher.Broadcast("Test.Event", 2, "b");

        Assert.Equal(new[] { "1a" }, heard);
    }

    [Fact]
    public void StartOnTheTitleMakesANewSchoolFreshEvenWhenASaveExists()
    {
        var steps = new List<string>();
        EventDispatcher.AddListener("NewGameStepOne", () => steps.Add("one"));
        EventDispatcher.AddListener("NewGameStepTwo", () => steps.Add("two"));

        var leader = NewGame("青云门", "张三");

        Assert.Equal(new[] { "one", "two" }, steps);
        Assert.Equal("hero", leader.InfoID);
        Assert.Equal("张三", leader.GetName());
        Assert.Equal("张", SchoolModel.Instance.mUserData.LeaderSurname);
        Assert.Equal(new List<int> { leader.ID }, CharacterModel.Instance.mUserData.PlayerChrIDList);
        // The map's new-game step put the leader in the party.
        Assert.Contains(leader.ID, MapModel.Instance.GetPlayerChrIDList());
        Assert.False(UIManager.Instance.GetUniquePanel(PanelEnum.Login).isOpen);

        // Saved in a new slot, the row names the school and its leader.
        var archieve = UIManager.Instance.OpenUnique(PanelEnum.Archieve, ArchieveType.Save);
        archieve.Container["NewBtn"].Button.OnPointerClick(null);
        archieve = UIManager.Instance.OpenUnique(PanelEnum.Archieve, ArchieveType.Load);
        var row = archieve.Container[archieve.Container["DataList"].ItemList.GetItem(0)];
        Assert.Equal("青云门-张三", row["School"].TextMeshProUGUI.text);

        // A second new game reads no slot: the money and the member saved in slot 0 are not there.
        ItemModel.Instance.AddMoney(500);
        CharacterModel.Instance.AddPlayerChr(CharacterModel.Instance.AddChrFromInfo("farmer"));
        EventDispatcher.Broadcast("SaveGame", 0);
        UIManager.Instance.OpenUnique(PanelEnum.Login).Container["StartBtn"].Button.OnPointerClick(null);
        var create = UIManager.Instance.GetUniquePanel(PanelEnum.CreateSchool);
        create.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.Single(CharacterModel.Instance.mUserData.PlayerChrIDList);
        Assert.Equal(0, ItemModel.Instance.GetMoney());
    }

    public class GlobalStateHolder
    {
        public GlobalState State;
    }
}
