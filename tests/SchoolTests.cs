/*
 * Plays the school's systems from a new game through their models and panels. Each test starts
 * with NewSchool or NewGame, which turn automatic scheduling off so only the test assigns work. It
 * then clicks buttons and ticks toggles, advances game time with Minutes or Frames, and asserts on
 * model data and panel text. The models are singletons, so each step builds on the state left by
 * the ones before it. A panel must be opened by OpenBuildingUI or OpenUnique before Panel<T>
 * fetches it, and SelectCharacters expects a dispatch button to have opened the character screen.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The school's buildings (construction, repair, tabs), the work schedule, workshops, the mine,
/// the quiet room and the tips, played from the start on the shipped data.
/// </summary>
public class SchoolTests : GameTest
{
    /// <summary>
    /// Building info IDs from the shipped data, passed to AddBuilding and Build; other tests cast
    /// BuildingType values to int instead.
    /// </summary>
    private const int Stope = 1, QuietRoom = 14, TailorRoom = 17;

    /// <summary>
    /// Starts a new game with new members; neither their work nor the leader's is assigned
    /// automatically.
    /// </summary>
    private static List<Character> NewSchool(int members)
    {
        // NewGame returns the leader; with his Auto off the schedule gives him no work on its own,
        // so every dispatch in a test comes from the test itself.
        ScheduleModel.Instance.GetScheduleData(NewGame().ID).Auto = false;
        var list = new List<Character>();
        for (int i = 0; i < members; i++)
        {
            // Each member is made from the farmer info, joined to the player's school, and has
            // Auto turned off for the same reason as the leader.
            var chr = CharacterModel.Instance.AddChrFromInfo("farmer");
            CharacterModel.Instance.AddPlayerChr(chr);
            ScheduleModel.Instance.GetScheduleData(chr.ID).Auto = false;
            list.Add(chr);
        }
        return list;
    }

    private static WorkData Work(Character chr) => SchoolModel.Instance.GetWorkData(chr.ID);

    /// <summary>
    /// Plays game minutes, one a frame.
    /// </summary>
    private static void Minutes(int minutes) => Frames(minutes, 1f);

    /// <summary>
    /// A building built by a member over game time; the builder is free again afterwards.
    /// </summary>
    private static BuildingData Build(int infoID, Character builder)
    {
        var data = BuildingModel.Instance.AddBuilding(infoID);
        BuildingModel.Instance.ScheduleConstruction(data.ID, builder.ID);
        // One builder at speed 1 needs 60 minutes for the 60 of progress (two need 30, as the
        // first test shows), so 61 minutes leave one minute of margin.
        Minutes(61);
        Assert.Equal((int)CityBuildStatus.Finished, data.BuildStatus);
        return data;
    }

    private static T Panel<T>(PanelEnum panelEnum) where T : PanelBase => (T)UIManager.Instance.GetUniquePanel(panelEnum);

    /// <summary>
    /// Invokes the button's onClick listeners directly, bypassing Unity's pointer handling, so the
    /// button only needs to be found by its path.
    /// </summary>
    private static void Click(PanelBase panel, string path) => panel.Container[path].Button.onClick.Invoke();

    /// <summary>
    /// Ticks count rows of the character screen from the first given (row 0 is the leader's) and
    /// confirms.
    /// </summary>
    private static void SelectCharacters(int count, int first = 1)
    {
        var select = Panel<PanelSelectCharacter>(PanelEnum.SelectCharacter);
        var rows = select.Container["ChrItemlist"].ItemList;
        // With count 2 and the default first of 1 this ticks rows 1 and 2, the two members after
        // the leader; a first of 0 includes the leader. Setting isOn fires each toggle's handlers
        // before OK confirms.
        for (int i = first; i < first + count; i++) select.Container[rows.GetItem(i)].Toggle.isOn = true;
        Click(select, "root/bg/BottomRoot/OKBtn");
    }

    [Fact]
    public void BuildingIsBuiltByDispatchedBuildersThenRepaired()
    {
        var chrs = NewSchool(2);
        var data = BuildingModel.Instance.AddBuilding(Stope);
        BuildingModel.Instance.OpenBuildingUI(data.ID);
        var site = Panel<PanelBuildingConstruction>(PanelEnum.BuildingConstruction);
        // DispatchBtn opens the character screen that SelectCharacters fills; both members become
        // the site's builders.
        Click(site, "DispatchBtn");
        SelectCharacters(2);
        Assert.Equal(2, site.Container["ChrList"].ItemList.Count);
        Assert.All(chrs, c => Assert.Equal(DispatchType.Build, Work(c).Dispatch));

        // Two builders at speed 1 build the 60 of progress in 30 game minutes.
        Minutes(29);
        // At 29 minutes two builders have made 58 of the 60, so the site is still building; two
        // more minutes pass 60.
        Assert.Equal((int)CityBuildStatus.Building, data.BuildStatus);
        Minutes(2);
        Assert.Equal((int)CityBuildStatus.Finished, data.BuildStatus);
        // Finishing empties the site's builder list, returns every builder to Idling and creates
        // the stope's data for this building.
        Assert.Empty(data.ChrList);
        Assert.All(chrs, c => Assert.Equal(DispatchType.Idling, Work(c).Dispatch));
        Assert.NotNull(StopeModel.Instance.GetStopeData(data.ID));
        // The finished building's own screen replaces the site's; its tabs switch its pages.
        var stope = Panel<PanelStope>(PanelEnum.Stope);
        Assert.True(stope.isOpen);
        Assert.False(site.isOpen);
        var tabs = stope.Container["ToggleRoot"].ItemList;
        // Ticking the second tab stores index 1 for the building and swaps the summary page for
        // the main one.
        stope.Container[tabs.GetItem(1)].CustomToggle.isOn = true;
        Assert.Equal(1, BuildingModel.Instance.GetBuildingSelectedToggleIdx(data.ID));
        Assert.True(stope.Container["MainRoot"].Active);
        Assert.False(stope.Container["SummaryRoot"].Active);

        // Repair: the cost (a material of 10 at 40% durability, school level 1: 4) is asked, then paid.
        data.Durability = 40;
        ItemModel.Instance.CreateItemInInventory("iron_ore", 10);
        Click(stope, "FixBtn");
        // Ten frames let the prompt open before its text is read; after confirming, 10 − 4 = 6 ore
        // remain and durability is back to 100.
        Frames(10);
        var prompt = Panel<PanelPrompt>(PanelEnum.Prompt);
        Assert.Contains("铁矿×4", prompt.Container["Content"].TextMeshProUGUI.text);
        Click(prompt, "ConfirmBtn");
        Frames(10);
        Assert.Equal(100, data.Durability);
        Assert.Equal(6, ItemModel.Instance.GetInventoryItemAmount("iron_ore"));
        // The open panel's durability text is refreshed by the repair without reopening it.
        Assert.Equal("100%", stope.Container["Durability"].TextMeshProUGUI.text);

        // Opened again, the screen shows its tabs once.
        int tabCount = tabs.Count;
        UIManager.Instance.Close(stope);
        BuildingModel.Instance.OpenBuildingUI(data.ID);
        Assert.Equal(tabCount, tabs.Count);
    }

    [Fact]
    public void CancelledSiteFreesItsBuilders()
    {
        var chrs = NewSchool(1);
        var data = BuildingModel.Instance.AddBuilding(Stope);
        BuildingModel.Instance.ScheduleConstruction(data.ID, chrs[0].ID);
        BuildingModel.Instance.OpenBuildingUI(data.ID);
        // The leader is scheduled before the screen opens, so cancelling has a builder to release.
        Click(Panel<PanelBuildingConstruction>(PanelEnum.BuildingConstruction), "CancelBtn");
        // 70 minutes exceed the 60 one builder needs, so a cancelled site that kept building would
        // be finished rather than gone.
        Minutes(70);
        Assert.Null(BuildingModel.Instance.GetBuildingDataByID(data.ID));
        Assert.Equal(DispatchType.Idling, Work(chrs[0]).Dispatch);
    }

    [Fact]
    public void BuilderDispatchedToAnotherSiteLeavesTheFirst()
    {
        NewSchool(1);
        var forest = BuildingModel.Instance.AddBuilding((int)BuildingType.Forest);
        var agency = BuildingModel.Instance.AddBuilding((int)BuildingType.EscortAgency);
        BuildingModel.Instance.OpenBuildingUI(forest.ID);
        var site = Panel<PanelBuildingConstruction>(PanelEnum.BuildingConstruction);
        Click(site, "DispatchBtn");
        // Row 0 alone, the leader, is sent to the forest first.
        SelectCharacters(1, 0);
        Click(site, "CloseBtn");
        BuildingModel.Instance.OpenBuildingUI(agency.ID);
        Click(site, "DispatchBtn");
        // Rows 0 and 1, the leader and the one member, go to the agency; the leader moves off the
        // forest instead of building both.
        SelectCharacters(2, 0);
        // The site screen stays open after confirming and lists the agency's two builders.
        Assert.True(site.isOpen);
        Assert.Equal(2, site.Container["ChrList"].ItemList.Count);

        // The leader builds only the agency: 2 builders for 10 game minutes.
        Minutes(10);
        Assert.Empty(forest.ChrList);
        Assert.Equal(0, forest.BuildProgress);
        // 2 builders × 10 minutes × speed 1 = 20 of progress, compared to one decimal place.
        Assert.Equal(20, agency.BuildProgress, 1);
    }

    [Fact]
    public void ScheduleGivesIdleMembersWorkByPriorityAndAutoOffUnschedules()
    {
        var chrs = NewSchool(2);
        // The first member builds both buildings; the tailor room then gets a queued product and
        // 10 linen so tailoring has work to give.
        var stope = Build(Stope, chrs[0]);
        var tailor = Build(TailorRoom, chrs[0]);
        ProduceModel.Instance.GetProduceData(tailor.ID).AddProduct(1, 5);
        ItemModel.Instance.CreateItemInInventory("linen", 10);

        UIManager.Instance.OpenUnique(PanelEnum.Schedule);
        var schedule = Panel<PanelSchedule>(PanelEnum.Schedule);
        var rows = schedule.Container["ChrItemList"].ItemList;
        foreach (var chr in chrs) Assert.False(ScheduleModel.Instance.IsChrAutoWork(chr.ID));
        // Row 0 is the leader's.
        rows.GetItem(1).Find("AutoToggle").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
        rows.GetItem(2).Find("AutoToggle").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
        // The second member puts tailoring first; the mine comes first in the list.
        var tailorIndex = ScheduleModel.Instance.GetScheduleTypeList().IndexOf((int)DispatchType.Tailor);
        // Dropdown values run one past the index in GetScheduleTypeList, so tailorIndex + 1 picks
        // tailoring, as the assignment asserted below confirms.
        rows.GetItem(2).Find("PriorityDropdown").GetComponent<TMPro.TMP_Dropdown>().value = tailorIndex + 1;
        // Fifteen minutes let the schedule place both idle members: the first in the stope, the
        // second among the tailor room's workers.
        Minutes(15);
        Assert.Equal(DispatchType.Mine, Work(chrs[0]).Schedule);
        Assert.Equal(stope.ID, Work(chrs[0]).ScheduleBuildingID);
        Assert.Equal(DispatchType.Tailor, Work(chrs[1]).Schedule);
        Assert.Contains(chrs[1].ID, ProduceModel.Instance.GetChrList(tailor.ID));

        // Auto off: the member is taken off their work and left alone.
        rows.GetItem(1).Find("AutoToggle").GetComponent<UnityEngine.UI.Toggle>().isOn = false;
        // Turning Auto off acts at once, before any time passes, and clears the stope's worker
        // map; the later 15 minutes check the schedule does not hand the work back.
        Assert.Equal(DispatchType.Idling, Work(chrs[0]).Schedule);
        Assert.Empty(StopeModel.Instance.GetStopeData(stope.ID).WorkerMap);
        Minutes(15);
        Assert.Equal(DispatchType.Idling, Work(chrs[0]).Schedule);
    }

    [Fact]
    public void WorkshopQueueSpendsMaterialsAndMakesTheItem()
    {
        var chrs = NewSchool(1);
        var tailor = Build(TailorRoom, chrs[0]);
        RecipeModel.Instance.Collect(1);
        ItemModel.Instance.CreateItemInInventory("linen", 3);
        BuildingModel.Instance.OpenBuildingUI(tailor.ID);
        var room = Panel<PanelTailorRoom>(PanelEnum.TailorRoom);

        // Pick the recipe and two of it: 4 linen are needed, 3 owned, shown in red.
        Click(room, "AddProductBtn");
        var select = Panel<PanelSelectRecipe>(PanelEnum.SelectRecipe);
        var group = select.Container[select.TypeList.GetItem(0)];
        // The first recipe group is expanded by its toggle before its first recipe can be ticked;
        // IncreaseBtn then raises the amount to 2.
        group["TypeToggle"].Toggle.isOn = true;
        select.Container[group.ItemList.GetItem(0)].Toggle.isOn = true;
        Click(select, "IncreaseBtn");
        Assert.Equal("2", select.AmountInputField.text);
        // Two of a recipe needing 2 linen each make 4 needed against 3 owned, so the owned count
        // is coloured red.
        Assert.Equal("麻布  <color=#ff0000>3</color>/4", select.Container[select.MaterialList.GetItem(0)].TextMeshProUGUI.text);
        Click(select, "ConfirmBtn");
        var produce = ProduceModel.Instance.GetProduceData(tailor.ID);
        Assert.Equal(2, produce.ProductList[0].PlannedAmount);

        // A worker starts the first one at once, spending its 2 linen; 30 work makes the cloth.
        RecipeModel.Instance.GetRecipeTypeInfo(2).FailRate[0] = 0;
        Click(room, "ProduceDispatchBtn");
        // Dispatching starts the first item at once: 3 − 2 = 1 linen is left and the plan drops
        // from 2 to 1.
        SelectCharacters(1);
        Assert.Equal(1, ItemModel.Instance.GetInventoryItemAmount("linen"));
        Assert.Equal(1, produce.ProductList[0].PlannedAmount);
        // One worker finishes the 30 of work within 31 minutes.
        Minutes(31);
        Assert.Equal(1, ItemModel.Instance.GetInventoryItemAmount("cloth"));
        // The second can't start on 1 linen: the idle worker leaves.
        Minutes(2);
        // The worker list empties and the member's dispatch returns to Idling.
        Assert.Empty(produce.WorkerChrList);
        Assert.Equal(DispatchType.Idling, Work(chrs[0]).Dispatch);
    }

    [Fact]
    public void WorkshopFailsAtItsFailRateAndStillSpendsTheMaterials()
    {
        var chrs = NewSchool(1);
        var tailor = Build(TailorRoom, chrs[0]);
        ItemModel.Instance.CreateItemInInventory("linen", 2);
        var produce = ProduceModel.Instance.GetProduceData(tailor.ID);
        produce.AddProduct(1, 1);
        // A fail rate of 1 makes every attempt fail: the 2 linen are still spent, no cloth is
        // made, and the worker still gains 0.5 Handwork experience.
        RecipeModel.Instance.GetRecipeTypeInfo(2).FailRate[0] = 1;
        ProduceModel.Instance.ScheduleChr(tailor.ID, chrs[0].ID);
        Minutes(31);
        Assert.Equal(0, ItemModel.Instance.GetInventoryItemAmount("linen"));
        Assert.Equal(0, ItemModel.Instance.GetInventoryItemAmount("cloth"));
        Assert.Equal(0.5f, chrs[0].GetSkillData(SkillType.Handwork).Exp);
    }

    [Fact]
    public void MineProspectsAVeinThenMinesItsOreByItsWorkers()
    {
        var chrs = NewSchool(1);
        var data = Build(Stope, chrs[0]);
        BuildingModel.Instance.OpenBuildingUI(data.ID);
        var panel = Panel<PanelStope>(PanelEnum.Stope);
        // Dispatching to the stope sends the worker to prospect first, so his map entry holds
        // ProspectID rather than an ore.
        Click(panel, "DispatchBtn");
        SelectCharacters(1);
        var stope = StopeModel.Instance.GetStopeData(data.ID);
        Assert.Equal(StopeModel.ProspectID, stope.WorkerMap[chrs[0].ID]);

        // Prospecting a floor takes 60 game minutes at speed 1 and finds a vein of 20.
        Minutes(30);
        // Half of the 60 minutes gives 50, so prospect progress is a percentage of the floor.
        Assert.Equal(50, stope.ProspectProgress, 1);
        Minutes(31);
        // By 61 minutes the first floor is prospected and exactly one job has stock, which is the
        // vein.
        Assert.Equal(1, stope.Floor);
        var vein = stope.JobDataMap.Single(j => j.Value.ProductData.Stock > 0).Key;
        Assert.Equal(20, stope.JobDataMap[vein].ProductData.Stock);

        // The worker is moved to the vein through the operation panel: one ore per 30 minutes.
        var row = panel.Container[panel.Container["WorkerInfoList"].ItemList.GetItem(0)];
        row["ChangeBtn"].Button.onClick.Invoke();
        var ores = panel.Container["OreOperationList"].ItemList;
        // The ore buttons follow the order of the first product table's item IDs, so the vein's
        // position there picks its button.
        int index = StopeModel.Instance.mGameData.ProductTable[0].ItemInfoIDTable.ToList().IndexOf(vein);
        panel.Container[ores.GetItem(index)].Button.onClick.Invoke();
        Assert.Equal(vein, stope.WorkerMap[chrs[0].ID]);
        // 61 minutes at one ore per 30 yield 2 ore, leaving 20 − 2 = 18 in the vein.
        Minutes(61);
        Assert.Equal(2, ItemModel.Instance.GetInventoryItemAmount(vein));
        Assert.Equal(18, stope.JobDataMap[vein].ProductData.Stock);
    }

    [Fact]
    public void QuietRoomMeditationProgressesToTheChokepoint()
    {
        var chrs = NewSchool(1);
        var room = Build(QuietRoom, chrs[0]);
        // Scheduling the member on changquan sets his dispatch to BreakThrough; the panel opened
        // afterwards shows him as the occupant.
        QuietroomModel.Instance.ScheduleChr(room.ID, chrs[0].ID, "changquan", 0);
        Assert.Equal(DispatchType.BreakThrough, Work(chrs[0]).Dispatch);
        BuildingModel.Instance.OpenBuildingUI(room.ID);
        var panel = Panel<PanelQuietroom>(PanelEnum.Quietroom);
        Assert.Equal(chrs[0].GetName(), panel.Container["OwnerNameText"].TextMeshProUGUI.text);
        Assert.True(panel.Container["StatusOccupiedText"].Active);

        // A minute of progress a game minute, shown on the bar, up to the chokepoint's 100.
        Minutes(50);
        var data = QuietroomModel.Instance.GetQuietroomData(room.ID);
        // After 50 minutes progress is 50 of 100, so the bar is half full.
        Assert.Equal(50, data.Progress, 1);
        Assert.Equal(0.5f, panel.Container["ProgressFG"].Image.fillAmount, 1);
        Minutes(60);
        // 110 minutes in all, but progress stops at the chokepoint's 100.
        Assert.Equal(100, data.Progress);
        // Unscheduling resets the owner text and hides the progress bar.
        QuietroomModel.Instance.UnScheduleChr(room.ID, chrs[0].ID);
        Assert.Equal("无", panel.Container["OwnerNameText"].TextMeshProUGUI.text);
        Assert.False(panel.Container["ProgressRoot"].Active);
    }

    [Fact]
    public void TipAppearsWhileASiteHasNoBuildersAndGoesWhenItHasThem()
    {
        var chrs = NewSchool(1);
        var data = BuildingModel.Instance.AddBuilding(Stope);
        var removed = new List<int>();
        // Removal events are collected so the test can see the tip was removed and not only
        // absent.
        EventDispatcher.AddListener<int>("Tips.RemoveTip", removed.Add);
        // Three frames of 0.6 pass before the tip map is read; the one stope site without builders
        // gives an amount of 1.
        Frames(3, 0.6f);
        var tips = TipsModel.Instance.GetAllTipMap();
        Assert.Equal(1, tips[(int)TipType.UnlivedBuilding].Amount);
        // The description embeds that amount of 1.
        Assert.Equal("1处工地没有建造队", tips[(int)TipType.UnlivedBuilding].ToDesc());

        BuildingModel.Instance.ScheduleConstruction(data.ID, chrs[0].ID);
        Frames(3, 0.6f);
        // Once a builder is scheduled the entry leaves the map and Tips.RemoveTip is raised with
        // its type.
        Assert.False(tips.ContainsKey((int)TipType.UnlivedBuilding));
        Assert.Contains((int)TipType.UnlivedBuilding, removed);
    }

    [Fact]
    public void PrestigeRaisesTheSchoolLevelAndNeverFallsBelowZero()
    {
        NewSchool(0);
        var records = new List<string>();
        // Only the message argument of each record is kept.
        EventDispatcher.AddListener<string, string, string>("Record.AddRecord", (c, t, m) => records.Add(m));
        Assert.Equal(1, SchoolModel.Instance.GetSchoolLevel());
        // Gaining 150 prestige moves the level from 1 to 2, and with the flag true one record
        // carrying the amount is added.
        SchoolModel.Instance.ChangePrestige(150, true);
        Assert.Equal(2, SchoolModel.Instance.GetSchoolLevel());
        Assert.Equal("门派声望变化150", Assert.Single(records));
        // Losing 500 clamps prestige at 0, and this call without the flag adds no record.
        SchoolModel.Instance.ChangePrestige(-500);
        Assert.Equal(0, SchoolModel.Instance.GetPrestige());
        Assert.Single(records);
    }

    [Fact]
    public void RecipeDetailShowsOwnedAgainstNeeded()
    {
        NewSchool(0);
        // One linen against the 2 needed is shown in this panel's own red shade, and the
        // decoration list is hidden.
        ItemModel.Instance.CreateItemInInventory("linen", 1);
        UIManager.Instance.OpenUnique(PanelEnum.RecipeDetail, 1);
        var detail = Panel<PanelRecipeDetail>(PanelEnum.RecipeDetail);
        Assert.Equal("麻布 <color=#FF4F4F>1</color>/2", detail.Container[detail.Container["MaterialList"].ItemList.GetItem(0)].TextMeshProUGUI.text);
        Assert.False(detail.Container["DecorationList"].Active);
    }

    [Fact]
    public void MemberPickedInTheQuietRoomMeditatesOnHisSkillsChokepoint()
    {
        // The leader alone builds both rooms and then works in the stope, so picking him in the
        // quiet room must move him out.
        var leader = NewGame();
        ScheduleModel.Instance.GetScheduleData(leader.ID).Auto = false;
        var room = Build(QuietRoom, leader);
        var stope = StopeModel.Instance.GetStopeData(Build(Stope, leader).ID);
        StopeModel.Instance.ScheduleChr(stope.ID, leader.ID);
        // His changquan level is raised before picking; the picker's first chokepoint row is then
        // that skill's.
        leader.ChangeMartialSkillLevel("changquan", 5);
        BuildingModel.Instance.OpenBuildingUI(room.ID);
        var panel = Panel<PanelQuietroom>(PanelEnum.Quietroom);
        Click(panel, "ScheduleBtn");
        var picker = Panel<PanelSelectQuietroom>(PanelEnum.SelectQuietroom);
        // The first row of the character list is the leader; picking him fills the chokepoint
        // list.
        picker.Container[picker.Container["ChrList"].ItemList.GetItem(0)].Button.onClick.Invoke();
        var row = picker.Container[picker.Container["ChokepointList"].ItemList.GetItem(0)];
        Assert.Equal("长拳", row["Name"].TextMeshProUGUI.text);
        Assert.Equal("第一关", row["Chokepoint"].TextMeshProUGUI.text);
        // Clicking the chokepoint closes the picker and dispatches him to BreakThrough.
        row.Button.onClick.Invoke();
        Assert.False(picker.isOpen);
        Assert.Equal(DispatchType.BreakThrough, Work(leader).Dispatch);
        // Taken from the mine, which drops his row.
        Assert.Empty(stope.WorkerMap);
        Assert.Equal(leader.GetName(), panel.Container["OwnerNameText"].TextMeshProUGUI.text);
        Minutes(30);
        // 30 minutes at one progress a minute give 30.
        Assert.Equal(30, QuietroomModel.Instance.GetQuietroomData(room.ID).Progress, 1);
    }

    /// <summary>
    /// Asks the school to take the wanderer in, through his screen on the map.
    /// </summary>
    private static void Enroll(string entityID)
    {
        // The interacting entity is set first so the detail panel opens on him; Enroll is clicked
        // through OnPointerClick with no event data.
        MapModel.Instance.InteractingEntity = MapEntityModel.Instance.GetEntityData(entityID);
        UIManager.Instance.OpenUnique(PanelEnum.EntityDetail).Container["Enroll"].Button.OnPointerClick(null);
    }

    [Fact]
    public void MainHallTakesInAnEnrollingWandererAndItsResearchFinishesByItsResearchers()
    {
        var leader = NewGame();
        ScheduleModel.Instance.GetScheduleData(leader.ID).Auto = false;
        // The leader builds the main hall, which then lists enrollments and runs research.
        var hall = Build((int)BuildingType.MainHall, leader);
        var wanderer = MapEntityModel.Instance.GetEntityData("Wanderer_0").GetTarget<Character>();
        BuildingModel.Instance.OpenBuildingUI(hall.ID);
        var panel = Panel<PanelMainHall>(PanelEnum.MainHall);
        var enrolling = panel.Container["EnrollList"].ItemList;

        // Turned away, he stays on the map; asking again, he is taken in and leaves it.
        Enroll("Wanderer_0");
        // A few frames let the enrolling tip appear with one pending.
        Frames(3, 0.6f);
        Assert.Equal(1, TipsModel.Instance.GetAllTipMap()[(int)TipType.HasEnrolling].Amount);
        // Refusing clears the enroll list but leaves the wanderer's map entity in place.
        panel.Container[enrolling.GetItem(0)]["RefuseBtn"].Button.onClick.Invoke();
        Assert.Equal(0, enrolling.Count);
        Assert.NotNull(MapEntityModel.Instance.GetEntityData("Wanderer_0"));
        Enroll("Wanderer_0");
        Assert.Equal(wanderer.GetName(), panel.Container[enrolling.GetItem(0)]["Name"].TextMeshProUGUI.text);
        // Accepting adds him to the player's characters, removes his map entity and clears the
        // list; after more frames the tip is gone.
        panel.Container[enrolling.GetItem(0)]["AcceptBtn"].Button.onClick.Invoke();
        Assert.Contains(wanderer.ID, CharacterModel.Instance.GetPlayerChrIDList());
        Assert.Null(MapEntityModel.Instance.GetEntityData("Wanderer_0"));
        Assert.Equal(0, enrolling.Count);
        Frames(3, 0.6f);
        Assert.False(TipsModel.Instance.GetAllTipMap().ContainsKey((int)TipType.HasEnrolling));

        // The research is picked and paid for; both members research at the hall until it is done.
        ItemModel.Instance.AddMoney(100 - ItemModel.Instance.GetMoney());
        panel.Container[panel.Container["_TechList"].ItemList.GetItem(0)].Button.onClick.Invoke();
        Assert.Equal("农耕", panel.Container["_TechNameText"].TextMeshProUGUI.text);
        Click(panel, "_StartResearchBtn");
        Assert.Equal(90, ItemModel.Instance.GetMoney());
        Assert.False(panel.Container["_StartResearchBtn"].Active);
        Click(panel, "DispatchBtn");
        // Rows 0 and 1 are the leader and the newly accepted wanderer.
        SelectCharacters(2, 0);
        Assert.Equal(2, panel.Container["ResearchChrList"].ItemList.Count);
        Assert.Equal(hall.ID, Work(wanderer).ScheduleBuildingID);
        Assert.Equal(DispatchType.Technology, Work(wanderer).Dispatch);
        // Two researchers finish within 100 minutes; completion shows the completed panel, empties
        // the researcher list and idles them.
        Minutes(100);
        Assert.True(panel.Container["_CompletedPanel"].Active);
        Assert.Equal(ResearchStatus.Completed, TechnologyModel.Instance.GetResearchDataById("Farming").status);
        Assert.Equal(0, panel.Container["ResearchChrList"].ItemList.Count);
        Assert.Equal(DispatchType.Idling, Work(wanderer).Dispatch);
    }
}
