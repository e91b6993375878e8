/*
 * Tests for UIManager's panel handling and for the screens built on it: login, editor hub, say,
 * record, prompt and save slots. Panels are opened as unique instances (OpenUnique/GetUniquePanel)
 * or as cacheable copies (Open/Close), and each test drives them by clicking their buttons. The
 * prompt tests wait frames for the prompts' slide animations. The last test saves every model to
 * disk and compares the files written to two slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UITests : GameTest
{
    private static UIManager UI => UIManager.Instance;

    [Fact]
    public void LoginIsOpenAfterStartAndItsButtonsOpenTheirScreens()
    {
        StartGame();
        var login = (PanelLogin)UI.GetUniquePanel(PanelEnum.Login);
        Assert.True(login.isOpen);
        // After start-up the DataLoaded part is shown, LoadData is hidden and the editor button is
        // hidden.
        Assert.True(login.Container["DataLoaded"].Active);
        Assert.False(login.Container["LoadData"].Active);
        Assert.False(login.Container["EditorBtn"].Active);

        // Start opens the new-school screen and the title screen closes.
        login.Container["StartBtn"].Button.OnPointerClick(null);
        Assert.True(UI.GetUniquePanel(PanelEnum.CreateSchool).isOpen);
        Assert.False(login.isOpen);

        UI.OpenUnique(PanelEnum.Login);
        // The editor button is hidden, so its handler is called directly.
        login.OnEditorBtnClick();
        var editor = UI.GetUniquePanel(PanelEnum.EditorMain);
        Assert.True(editor.isOpen);
        Assert.False(login.isOpen);
        // Every row of the hub is clicked: the editors in the build open, the others have no view.
        var rows = editor.Container["EditorItemList"].ItemList;
        // Every row of the hub's list is clicked in turn.
        for (int i = 0; i < rows.Count; i++)
        {
            rows.GetItem(i).GetComponent<Button>().OnPointerClick(null);
        }
        foreach (var e in new[] { PanelEnum.EditorLocalization, PanelEnum.EditorMartialSkill, PanelEnum.EditorProjectile,
            PanelEnum.MapEditor, PanelEnum.EnvironmentObjEditor, PanelEnum.EditorQuest, PanelEnum.EditorRandomQuest, PanelEnum.TechEditor })
        {
            Assert.True(UI.GetUniquePanel(e).isOpen, e.ToString());
        }
        // No character editor panel was ever created, so the lookup returns null.
        Assert.Null(UI.GetUniquePanel(PanelEnum.EditorCharacter));
        editor.Container["BackBtn"].Button.OnPointerClick(null);
        Assert.False(editor.isOpen);
        // Back closes the hub and reopens the login screen.
        Assert.True(login.isOpen);
    }

    [Fact]
    public void OpenUniqueReusesTheInstanceAndOpenReusesClosedCachedCopies()
    {
        StartGame();
        var login = UI.GetUniquePanel(PanelEnum.Login);
        Assert.Same(login, UI.OpenUnique(PanelEnum.Login));
        UI.CloseUnique(PanelEnum.Login);
        Assert.Same(login, UI.OpenUnique(PanelEnum.Login));
        // Reopening a closed unique panel also reactivates its game object.
        Assert.True(login.isOpen && login.gameObject.activeSelf);

        // Seven cacheable copies closed in turn: the first closed is evicted and destroyed.
        var panels = new PanelBase[7];
        for (int i = 0; i < 7; i++)
        {
            panels[i] = UI.Open(PanelEnum.Record);
            // Cacheable is set before Close so that closed copies are kept for reuse.
            panels[i].Cacheable = true;
        }
        foreach (var p in panels) UI.Close(p);
        // Unity's Destroy takes effect only at the end of a frame, so one frame passes before the
        // check.
        Frames(1);
        Assert.True(panels[0] == null);
        Assert.False(panels[1] == null);
        Assert.Same(panels[1], UI.Open(PanelEnum.Record));
        // Open reuses cached copies in the order they were closed, oldest first.
        Assert.Same(panels[2], UI.Open(PanelEnum.Record));
    }

    [Fact]
    public void BackKeyClosesTheNewestPopUpAndBlockerClickRunsItsCallback()
    {
        StartGame();
        var first = UI.Open(PanelEnum.Say, (System.Action<string>)(s => { }));
        var second = UI.Open(PanelEnum.Say, (System.Action<string>)(s => { }));
        // Open makes a new copy each time, unlike OpenUnique.
        Assert.NotSame(first, second);
        PressEscape();
        Assert.False(second.isOpen);
        Assert.True(first.isOpen);
        PressEscape();
        Assert.False(first.isOpen);

        int clicks = 0;
        var login = UI.GetUniquePanel(PanelEnum.Login);
        // Two blockers are added on the same layer with different callbacks.
        UI.AddBlocker(login.PanelID, login.mLayer, () => clicks++);
        UI.AddBlocker(login.PanelID, login.mLayer, () => clicks += 10);
        var blocker = login.mLayer.layerTrans.Find("Blocker(Clone)");
        blocker.GetComponent<Button>().OnPointerClick(null);
        // Only the first blocker's callback ran (1, not 11), and the click hid the blocker.
        Assert.Equal(1, clicks);
        Assert.False(blocker.gameObject.activeSelf);
    }

    [Fact]
    public void SayPassesTheTypedTextBackAndCloses()
    {
        StartGame();
        string said = null;
        var say = UI.OpenUnique(PanelEnum.Say, (System.Action<string>)(s => said = s));
        say.Container["ContentInputField"].InputField.text = "hello";
        say.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.Equal("hello", said);
        Assert.False(say.isOpen);
        // Closing the say panel releases the map-move hotkey lock.
        Assert.Equal(0, GameTempValue.MapMoveHotKeyLock);
    }

    [Fact]
    public void RecordLinesAppearInOrderAndTheLogKeepsSixtyRows()
    {
        StartGame();
        var record = UI.OpenUnique(PanelEnum.Record);
        var list = record.Container["RecordItemList"].ItemList;
        RecordModel.Instance.AddRecord(RecordType.System, "first", "red");
        EventDispatcher.Broadcast("Map.AddMessage", "", "second");
        Assert.Equal(2, list.Count);
        var title = LocalizationManager.Instance.GetText(10000);
        // A coloured system record wraps the localized title and an indented text in a color tag.
        Assert.Equal("<color=red>" + title + "<indent=6em>first</indent></color>", Text(list.GetItem(0)));
        Assert.Equal("second", Text(list.GetItem(1)));
        // A later row sits below the earlier one, with a smaller y.
        Assert.True(Y(list.GetItem(1)) < Y(list.GetItem(0)));

        for (int i = 3; i <= 61; i++) EventDispatcher.Broadcast("Map.AddMessage", "", "line" + i);
        // The oldest row is reused for line 61 and placed below the others.
        Assert.Equal(60, list.Count);
        Assert.Equal("line61", Text(list.GetItem(0)));
        Assert.True(Y(list.GetItem(0)) < Y(list.GetItem(59)));
    }

    private static string Text(Transform t) => t.GetComponent<TMPro.TextMeshProUGUI>().text;
    private static float Y(Transform t) => ((RectTransform)t).anchoredPosition.y;

    [Fact]
    public void PromptsShowInOrderAndOnlyConfirmRunsTheCallback()
    {
        StartGame();
        var prompt = UI.GetUniquePanel(PanelEnum.Prompt);
        var ran = new List<string>();
        int stop = TimeModel.Instance.TimeStop;
        Prompt("one", () => ran.Add("one"));
        Prompt("two", () => ran.Add("two"));
        Frames(10);
        Assert.Equal("one", prompt.Container["Content"].TextMeshProUGUI.text);
        // Two queued prompts stop the clock only once, so TimeStop rises by one.
        Assert.Equal(stop + 1, TimeModel.Instance.TimeStop);

        // Slide out, then the next prompt slides in.
        prompt.Container["ConfirmBtn"].Button.OnPointerClick(null);
        Frames(20);
        Assert.Equal(new[] { "one" }, ran);
        Assert.Equal("two", prompt.Container["Content"].TextMeshProUGUI.text);

        prompt.Container["CancelBtn"].Button.OnPointerClick(null);
        Frames(10);
        Assert.Equal(new[] { "one" }, ran);
        // Cancel skips the callback, and the clock and Esc lock return to their values from before
        // the prompts.
        Assert.Equal(stop, TimeModel.Instance.TimeStop);
        Assert.Equal(0, GameTempValue.EscKeyLock);
    }

    private static void Prompt(string content, System.Action callback) =>
        EventDispatcher.Broadcast<string, string, System.Action, bool>("Prompt.ShowPrompt", null, content, callback, true);

    [Fact]
    public void SaveSlotsAreMadeOverwrittenAndLoadedAndEveryModelRoundTrips()
    {
        StartGame();
        UI.GetUniquePanel(PanelEnum.Login).Container["LoadBtn"].Button.OnPointerClick(null);
        var archieve = UI.GetUniquePanel(PanelEnum.Archieve);
        Assert.True(archieve.isOpen);
        // No slot exists yet, so the load list is empty.
        Assert.Equal(0, archieve.Container["DataList"].ItemList.Count);
        archieve.Container["CloseBtn"].Button.OnPointerClick(null);

        UI.GetUniquePanel(PanelEnum.Login).Container["StartBtn"].Button.OnPointerClick(null);
        var create = UI.GetUniquePanel(PanelEnum.CreateSchool);
        create.Container["SchoolNameInputField"].InputField.text = "First";
        create.Container["OKBtn"].Button.OnPointerClick(null);
        UI.OpenUnique(PanelEnum.Archieve, ArchieveType.Save).Container["NewBtn"].Button.OnPointerClick(null);
        Assert.False(archieve.isOpen);
        var slots = ArchieveModel.Instance.mUserData.SaveDataList;
        Assert.Equal("First", Assert.Single(slots).SchoolName);

        // Overwriting asks first; the slot is rewritten once confirmed.
        SchoolModel.Instance.mUserData.SchoolName = "Second";
        UI.OpenUnique(PanelEnum.Archieve, ArchieveType.Save);
        // Clicking an existing slot in save mode asks for confirmation before it writes.
        archieve.Container[archieve.Container["DataList"].ItemList.GetItem(0)].Button.OnPointerClick(null);
        Frames(10);
        // Before the prompt is confirmed, the slot still holds the old name.
        Assert.Equal("First", slots[0].SchoolName);
        UI.GetUniquePanel(PanelEnum.Prompt).Container["ConfirmBtn"].Button.OnPointerClick(null);
        Frames(10);
        Assert.Equal("Second", Assert.Single(slots).SchoolName);
        Assert.False(archieve.isOpen);

        SchoolModel.Instance.mUserData.SchoolName = "Changed";
        UI.OpenUnique(PanelEnum.Archieve, ArchieveType.Load);
        archieve.Container[archieve.Container["DataList"].ItemList.GetItem(0)].Button.OnPointerClick(null);
        Assert.Equal("Second", SchoolModel.Instance.mUserData.SchoolName);
        // Loading leaves the record and prompt panels open.
        Assert.True(UI.GetUniquePanel(PanelEnum.Record).isOpen);
        Assert.True(UI.GetUniquePanel(PanelEnum.Prompt).isOpen);

        // What each model loaded from slot 0 it writes back unchanged to slot 1.
        EventDispatcher.Broadcast("SaveGame", 1);
        // Every JSON file under slot 0 must match, byte for byte as text, the file with the same
        // relative path under slot 1.
        var slot0 = System.IO.Path.Combine(Root, "Saves", "Archive0");
        var files = System.IO.Directory.GetFiles(slot0, "*.json", System.IO.SearchOption.AllDirectories);
        Assert.NotEmpty(files);
        foreach (var file in files)
        {
            var copy = System.IO.Path.Combine(Root, "Saves", "Archive1", System.IO.Path.GetRelativePath(slot0, file));
            Assert.True(System.IO.File.ReadAllText(file) == System.IO.File.ReadAllText(copy), file);
        }
    }

    private static void PressEscape()
    {
        // Taps Escape for one frame, then waits a frame for the panel to close.
        Input.SetKey(KeyCode.Escape, true);
        Frames(1);
        Input.SetKey(KeyCode.Escape, false);
        Frames(1);
    }
}
