using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the game in a fresh copy of Assets/ (so editors may save game data) with its
/// saves in a temp folder, and leaves no live object or listener behind.
/// </summary>
public abstract class GameTest : IDisposable
{
    private static readonly string RepoAssets = FindAssets();
    protected readonly string Root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Copy(RepoAssets, Path.Combine(Root, "Assets"));
        Environment.CurrentDirectory = Root;
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", Path.Combine(Root, "Saves"));
        Clear();
    }

    /// <summary>
    /// Starts the game as the player does: the start object with GameStart, then frames.
    /// </summary>
    protected static void StartGame(int frames = 3)
    {
        new GameObject("GameStart").AddComponent<GameStart>();
        Frames(frames);
    }

    /// <summary>
    /// Starts a new game as the player does: the title's Start, the names on the new-school
    /// screen, OK, a frame. Returns the leader.
    /// </summary>
    protected static Character NewGame(string school = "青云门", string leader = "张三")
    {
        StartGame();
        UIManager.Instance.GetUniquePanel(PanelEnum.Login).Container["StartBtn"].Button.OnPointerClick(null);
        var panel = UIManager.Instance.GetUniquePanel(PanelEnum.CreateSchool);
        panel.Container["SchoolNameInputField"].InputField.text = school;
        panel.Container["LeaderNameInputField"].InputField.text = leader;
        panel.Container["OKBtn"].Button.OnPointerClick(null);
        Frames(1);
        return CharacterModel.Instance.GetLeader();
    }

    /// <summary>
    /// A new game with one member from the "farmer" info beside the leader. Returns the member.
    /// </summary>
    protected static Character NewGameWithMember()
    {
        NewGame();
        Character chr = CharacterModel.Instance.AddChrFromInfo("farmer");
        CharacterModel.Instance.AddPlayerChr(chr);
        return chr;
    }

    protected static MapEntityData Entity(string id)
    {
        return MapEntityModel.Instance.GetEntityData(id);
    }

    /// <summary>
    /// Opens the entity's screen and clicks the interaction of that name.
    /// </summary>
    protected static void Interact(string entityID, string name)
    {
        MapModel.Instance.InteractingEntity = Entity(entityID);
        var panel = UIManager.Instance.OpenUnique(PanelEnum.EntityDetail);
        var list = panel.Container["CommonInteractionList"].ItemList;
        for (int i = 0; i < list.Count; i++)
        {
            var item = panel.Container[list.GetItem(i)];
            if (item["Name"].TextMeshProUGUI.text == name)
            {
                item.Button.OnPointerClick(null);
                Frames(1);
                return;
            }
        }
        Assert.Fail(name + " is not offered");
    }

    /// <summary>
    /// A function of the type with its arguments: values, or nested functions.
    /// </summary>
    protected static CustomFunction Fn(string type, params object[] args)
    {
        var function = new CustomFunction { FuncType = type };
        function.InitArgs();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is CustomFunction)
                function.GetArg(i).ValueType = (int)FunctionValueType.Function;
            function.GetArg(i).Value = args[i];
        }
        return function;
    }

    protected static void Frames(int count, float deltaTime = 1f / 30)
    {
        for (int i = 0; i < count; i++)
        {
            StandIn.Frame(deltaTime);
        }
    }

    public void Dispose()
    {
        Clear();
        Environment.CurrentDirectory = Path.GetTempPath();
        Directory.Delete(Root, true);
    }

    protected static void Clear()
    {
        StandIn.Reset();
        // Every test plays with the same random numbers, whatever ran before it.
        UnityEngine.Random.InitState(1);
        var map = typeof(CF.Events.EventDispatcher).GetField("mEventMap", BindingFlags.NonPublic | BindingFlags.Static);
        ((System.Collections.IDictionary)map.GetValue(null)).Clear();
        // A prompt left open keeps its static queue and hot-key locks: a new game starts without them.
        object prompts = typeof(PanelPrompt).GetField("mDataQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        prompts.GetType().GetMethod("Clear").Invoke(prompts, null);
        GameTempValue.EscKeyLock = GameTempValue.GameSpeedHotKeyLock = GameTempValue.MapMoveHotKeyLock = 0;
    }

    private static string FindAssets()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "Assets", "StreamingAssets")))
        {
            dir = dir.Parent;
        }
        return Path.Combine(dir.FullName, "Assets");
    }

    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from))
        {
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }
        foreach (var dir in Directory.GetDirectories(from))
        {
            Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
