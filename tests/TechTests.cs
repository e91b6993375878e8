/*
 * Tests for the research system and its tree editor. The first test runs one research from start
 * to finish: it sets the money, starts and selects the research, schedules a researcher in a
 * finished main hall and advances frames until the research completes. It then checks the unlocks,
 * values, flags and recipes that completion brings. The editor test works through the editor's
 * buttons and toggles and finally reloads the saved tree from data.
 */
using UnityEngine;
using Xunit;

public class TechTests : GameTest
{
    private static TechnologyModel Tech => TechnologyModel.Instance;

    [Fact]
    public void ResearchAdvancesWithItsResearchersAndItsEffectsShowOnceFinished()
    {
        var chr = NewGame();
        Assert.Equal(ResearchStatus.Unlocked, Tech.GetResearchDataById("Farming").status);
        Assert.Equal(ResearchStatus.Locked, Tech.GetResearchDataById("Mining").status);
        // Before research, farm_capacity reads 4 and the irrigation flag is off.
        Assert.Equal(4, Tech.GetValue("farm_capacity"));
        Assert.False(Tech.GetFlag("farm_irrigation"));

        // Sets the money to exactly 100 whatever the new game started with: from 0 it adds 100,
        // from 30 it adds 70.
        ItemModel.Instance.AddMoney(100 - ItemModel.Instance.GetMoney());
        Assert.True(Tech.CanResearch("Farming"));
        Tech.StartResearch("Farming");
        Tech.SetCurResearch("Farming");
        // The main hall is marked finished at once so that a researcher can be scheduled in it.
        var hall = BuildingModel.Instance.AddBuilding((int)BuildingType.MainHall);
        hall.BuildStatus = (int)CityBuildStatus.Finished;
        Tech.ScheduleChr(hall.ID, chr.ID);
        // Starting the research took 10 money, 100 to 90.
        Assert.Equal(90, ItemModel.Instance.GetMoney());
        Assert.Equal(DispatchType.Technology, SchoolModel.Instance.GetWorkData(chr.ID).Dispatch);

        Frames(2, 1f);
        var farming = Tech.GetResearchDataById("Farming");
        Assert.Equal(ResearchStatus.OnDeveloping, farming.status);
        // The research is partway done, neither at zero nor complete.
        Assert.InRange(farming.Progress, 0.1f, 99);

        // At most 1000 one-second frames are run before the completion check.
        for (int i = 0; i < 1000 && farming.status != ResearchStatus.Completed; i++)
        {
            Frames(1, 1f);
        }
        Assert.Equal(ResearchStatus.Completed, farming.status);
        Assert.Equal(ResearchStatus.Unlocked, Tech.GetResearchDataById("Mining").status);
        // Completion raises farm_capacity from 4 to 6 and sets the flag.
        Assert.Equal(6, Tech.GetValue("farm_capacity"));
        Assert.True(Tech.GetFlag("farm_irrigation"));
        // Farming brings the tailor's recipes (type 2) into the workshops' picker.
        Assert.Equal(new[] { 1, 2 }, RecipeModel.Instance.GetCollectedRecipeList(2));
        Assert.Null(Tech.GetCurResearch());
        // With the research done, no current research or researchers remain.
        Assert.Empty(Tech.GetResearchChrList());
    }

    [Fact]
    public void ResearchNeedsTheMoneyItCosts()
    {
        NewGame();
        // Money is set to 5, below the 10 that Farming takes, so it cannot be started.
        ItemModel.Instance.AddMoney(5 - ItemModel.Instance.GetMoney());
        Assert.False(Tech.CanResearch("Farming"));
    }

    /// <summary>
    /// Finds the editor row whose TechName text equals name, or returns null if no row matches.
    /// </summary>
    private static TransformContainer Row(PanelBase editor, string name)
    {
        var list = editor.Container["ResearchItemList"].ItemList;
        for (int i = 0; i < list.Count; i++)
        {
            var row = editor.Container[list.GetItem(i)];
            if (row["TechName"].Text.text == name)
            {
                return row;
            }
        }
        return null;
    }

    [Fact]
    public void TechEditorLinksPrerequisitesRefusesARingDropsUnknownFlagsAndSaves()
    {
        StartGame();
        ((PanelEditorMain)UIManager.Instance.OpenUnique(PanelEnum.EditorMain)).OnTechTreeEditorClick();
        var editor = UIManager.Instance.GetUniquePanel(PanelEnum.TechEditor);
        // New opens the string editor for the ID; OK creates the research and selects it.
        editor.Container["NewTechBtn"].Button.OnPointerClick(null);
        var id = UIManager.Instance.GetUniquePanel(PanelEnum.EditorString);
        id.Container["ValueInputField"].InputField.text = "Herbs";
        id.Container["OKBtn"].Button.OnPointerClick(null);
        var herbs = Tech.CurSelectResearch;
        Assert.Equal("Herbs", herbs.ID);
        // One flag with an unknown item ID is added directly and one known flag is added through
        // the model.
        herbs.FlagList.Add(new TechGameFlagEffect { ItemId = "gone" });
        Tech.AddNewFlagIntoResearch("farm_irrigation");
        editor.Container["RevertBtn"].Button.OnPointerClick(null);
        // Revert keeps only the known flag, and the flag list shows a single row.
        Assert.Equal(new[] { "farm_irrigation" }, herbs.FlagList.ConvertAll(f => f.ItemId));
        Assert.Equal(1, editor.Container["TechFlagList"].ItemList.Count);

        // Herbs needs Mining, which needs Farming: Farming needing Herbs would close a ring.
        Row(editor, "采矿")["PreditionToggle"].Toggle.isOn = true;
        Assert.Equal(new[] { "Mining" }, herbs.PreconditionList);
        // Clicking the farming row through its pointer listener selects Farming.
        Row(editor, "农耕").GetComponent<TransformContainer.PointerListener>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        Assert.Same(Tech.GetResearchInfoById("Farming"), Tech.CurSelectResearch);
        var herbsToggle = Row(editor, "名称Herbs")["PreditionToggle"].Toggle;
        herbsToggle.isOn = true;
        // The toggle switches itself back off, and Farming gains no precondition.
        Assert.False(herbsToggle.isOn);
        Assert.Empty(Tech.GetResearchInfoById("Farming").PreconditionList);

        editor.Container["SaveBtn"].Button.OnPointerClick(null);
        Tech.mResearchInfoMap.Clear();
        Tech.LoadGameData();
        Assert.Contains("Herbs", Tech.mGameData.TreeInfo.ResearchInfoList);
        Assert.Equal(new[] { "Mining" }, Tech.GetResearchInfoById("Herbs").PreconditionList);
        // A new research's name is a fixed prefix followed by its ID, and it survives saving and
        // reloading.
        Assert.Equal("名称Herbs", Tech.GetResearchInfoById("Herbs").GetName());
    }
}
