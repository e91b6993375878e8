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

    public class GlobalStateHolder
    {
        public GlobalState State;
    }
}
