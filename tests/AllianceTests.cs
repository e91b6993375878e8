/*
 * Drives the alliance, bounty, challenger and escort systems much as a player would. Each test
 * begins with NewGame and then reads the model singletons, so it relies on that call giving a
 * fresh save with the loaded game data: the rice item, alliance 1, and map and region IDs "0" and
 * "1". Game time moves by Quarters or Frames. Actions go through panels opened by UIManager
 * (clicked buttons, set toggles, dropdowns and input fields) or through model methods, and results
 * are read back from the models' user data and the panels' texts. Time-driven steps skip a model's
 * next-event time minus TimeModel's current total, so they track whatever schedule the data sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Alliances (gifts and their editors), bounties, challengers and the escort agency.
/// </summary>
public class AllianceTests : GameTest
{
    // Time scale 60: a frame of n seconds is n game minutes, a quarter is 15.
    private static void Quarters(int count) => Frames(1, count * 15f);

    /// <summary>
    /// Presses the named child of a panel or row container by calling its button's pointer-click
    /// handler directly, with no event data.
    /// </summary>
    private static void Click(TransformContainer c, string name) => c[name].Button.OnPointerClick(null);

    [Fact]
    public void BountyAppearsOnAQuarterIsTrackedSubmittedForItsRewardOrExpires()
    {
        NewGame();
        var model = BountyModel.Instance;
        // 200 quarters is 200 × 15 = 3000 game minutes, after which the board is expected to hold
        // one to four open bounties.
        Quarters(200);
        // The list is copied here, before the submission and the second time skip, so its entries
        // can still be checked after the model drops them from its map.
        var bounties = model.mUserData.BountyDataMap.Values.ToList();
        Assert.InRange(bounties.Count, 1, 4);
        // Targets stand on the spawn map, never in a region kept for the government.
        Assert.All(bounties, b => Assert.True(b.MapID == "0" && b.RegionID != "1"));
        // Other spawns may still use that region.
        Assert.Contains("1", MapModel.Instance.mSpawnPositionMap["0"]);
        // Each target's entity must be listed in the very region its bounty names, so every bounty
        // points at a spawned entity.
        Assert.All(bounties, b => Assert.Contains(b.TargetEntityID, MapModel.Instance.GetRegionInfo("0", b.RegionID).EntityIDList));

        var board = UIManager.Instance.OpenUnique(PanelEnum.BountyBoard);
        var list = board.Container["BountyItemList"].ItemList;
        // One board row per open bounty; row 0 is then checked against bounties[0], so the board
        // must list them in the same order as the map's values.
        Assert.Equal(bounties.Count, list.Count);
        var row = board.Container[list.GetItem(0)];
        var first = bounties[0];
        Assert.Equal(first.TargetName, row["NameText"].TextMeshProUGUI.text);
        Assert.StartsWith("悍匪流窜于" + MapModel.Instance.GetMapInfo("0").GetName(), row["DescText"].TextMeshProUGUI.text);
        // Switching the row's trace toggle must write through to the bounty data's IsTrace flag.
        row["TraceToggle"].CustomToggle.isOn = true;
        Assert.True(first.IsTrace);

        // The target's head handed to a guard pays the reward of its level.
        var items = new List<ItemData>();
        ItemModel.Instance.GenerateItemDataFromInfo("rice", items);
        // The head is made from a rice item marked as a self-made Head of the target's character;
        // the guard accepts it, so Submit must judge it by this data rather than by the item being
        // rice.
        items[0].SelfMadeData = new SelfMadeData { Type = SelfMadeType.Head, PartOfChrID = first.TargetChrID };
        ItemModel.Instance.TryAddBackpackItem(items[0], 1, false);
        // The reward is read from the bounty's info at the bounty's own level, before the
        // submission removes the bounty.
        var reward = model.GetBountyInfo(first.InfoID).Rewards[first.Level];
        int money = ItemModel.Instance.GetMoney();
        var guard = MapEntityModel.Instance.GetEntityData("Guard_0");
        // A wanderer refuses the head and a guard takes it; only the guard's acceptance must pay
        // money and contribution.
        Assert.False(model.Submit(MapEntityModel.Instance.GetEntityData("Wanderer_0"), items[0]));
        Assert.True(model.Submit(guard, items[0]));
        Assert.Equal(money + reward.Money, ItemModel.Instance.GetMoney());
        Assert.Equal(reward.Contribution, model.mUserData.Contribution);
        Assert.Null(model.GetBountyData(first.ID));

        // The others run out at their end time.
        Quarters(200);
        // Another 200 quarters outlasts every end time, so the bounties that were never submitted
        // are gone too.
        Assert.All(bounties, b => Assert.Null(model.GetBountyData(b.ID)));
    }

    [Fact]
    public void ChallengerAppearsAndWinLoseTimeOutOrHaltSettleItThenAnotherComes()
    {
        NewGame();
        var model = ChallengeModel.Instance;
        var school = SchoolModel.Instance;
        var data = model.mUserData;

        // 100 quarters (25 game hours) are expected to bring the first challenger into region 0 of
        // map 0.
        Quarters(100);
        string id = model.GetChallengerID();
        Assert.Contains(id, MapModel.Instance.GetRegionInfo("0", "0").EntityIDList);
        model.WinChallenge();
        // After a win the prestige reads 20, and after the loss below 10, so here a loss costs 10;
        // the win also leaves a rice entity in the region and removes the challenger.
        Assert.Equal(20, school.GetPrestige());
        Assert.Contains(MapModel.Instance.GetRegionInfo("0", "0").EntityIDList, e => MapEntityModel.Instance.GetEntityData(e).InfoID == "rice");
        Assert.Null(MapEntityModel.Instance.GetEntityData(id));

        // Skipping NextQuestTime minus TotalQuarters, read at call time, lands on the quarter the
        // next challenger is due.
        Quarters(data.NextQuestTime - TimeModel.Instance.TotalQuarters);
        Assert.NotEqual("", model.GetChallengerID());
        model.LoseChallenge();
        Assert.Equal(10, school.GetPrestige());

        // Nobody answers: the challenger leaves at its end time, and a later one still comes.
        Quarters(data.NextQuestTime - TimeModel.Instance.TotalQuarters);
        id = model.GetChallengerID();
        // Nobody fights this one: at its EndTime its entity is removed and the challenger ID
        // becomes the empty string, not null.
        Quarters(data.EndTime - TimeModel.Instance.TotalQuarters);
        Assert.Null(MapEntityModel.Instance.GetEntityData(id));
        Assert.Equal("", model.GetChallengerID());
        Quarters(data.NextQuestTime - TimeModel.Instance.TotalQuarters);
        Assert.NotEqual("", model.GetChallengerID());
        // HaltChallenge clears the current challenger at once, with no time passing.
        model.HaltChallenge();
        Assert.Equal("", model.GetChallengerID());
    }

    [Fact]
    public void EscortOrderIsTakenTravelsOverGameDaysAndIsPaidOnArrival()
    {
        var leader = NewGame();
        var agency = BuildingModel.Instance.AddBuilding((int)BuildingType.EscortAgency);
        agency.BuildProgress = 60;
        // Progress 60 plus one frame is what the test needs for the agency to offer its three
        // orders.
        Frames(1);
        var model = EscortAgencyModel.Instance;
        var data = model.GetEscortAgencyData(agency.ID);
        Assert.Equal(3, data.SelectableOrderMap.Count);

        var order = data.SelectableOrderMap[0];
        // Scheduling the leader on order 0 starts it and takes 2 of the agency's manpower (8 left,
        // 10 again once the order returns); the same character cannot be scheduled a second time.
        Assert.True(model.AddChrSchedule(agency.ID, 0, leader.ID));
        Assert.Equal(8, data.FreeManPower);
        Assert.False(model.AddChrSchedule(agency.ID, 0, leader.ID));

        // Another disciple quitting leaves the order alone.
        ((IBuildingModel)model).OnDiscipleQuitSchool(agency.ID, leader.ID + 1);
        Assert.True(data.StartedOrderMap.ContainsKey(0));

        int money = ItemModel.Instance.GetMoney();
        // 24 × 60 seconds at time scale 60 is one game day of 1440 minutes; the order covers 1440
        // of distance and pays nothing yet.
        Frames(1, 24 * 60f);
        Assert.Equal(1440, order.CurrentDistance);
        Assert.Equal(money, ItemModel.Instance.GetMoney());
        Frames(1, 24 * 60f);
        Assert.Empty(data.StartedOrderMap);
        // Pay is Value + ChangedValue + 2880 (two days of 1440) + min(0, ChangedValue), so a
        // negative change counts twice: Value 500 and ChangedValue -50 give 500 − 50 + 2880 − 50 =
        // 3280.
        int pay = order.Value + order.ChangedValue + 2880 + Math.Min(0, order.ChangedValue);
        Assert.Equal(money + pay, ItemModel.Instance.GetMoney());
        Assert.Equal(10, data.FreeManPower);

        // The third day brings new offers.
        Frames(1, 24 * 60f);
        // After the third day the smallest offer key is 3, so the keys 0 to 2 of the first offers
        // are not reused.
        Assert.Equal(3, data.SelectableOrderMap.Keys.Min());
    }

    [Fact]
    public void GiftToAnAllianceConsumesTheItemsAndRaisesTheRelation()
    {
        NewGame();
        ItemModel.Instance.CreateItemInInventory("rice", 3);
        // The extra 100 prestige keeps the alliance from being far above the school, so this first
        // gift goes through without a confirmation prompt.
        SchoolModel.Instance.ChangePrestige(100);
        bool done = false;
        // The panel takes the alliance data and a callback, and done records that confirming the
        // gift calls that callback.
        var panel = UIManager.Instance.OpenUnique(PanelEnum.AllianceGiftGiving, AllianceModel.Instance.GetAllianceData(1), (Action)(() => done = true));
        var row = panel.Container[panel.Container["ItemList"].ItemList.GetItem(0)];
        Assert.Equal("3", row["Inventory"].Text.text);
        Click(row, "IncreaseBtn");
        Click(row, "IncreaseBtn");
        // Two clicks raise the amount to 2 of the 3 rice held; confirming then leaves 1 in the
        // inventory and lifts the relation with alliance 1 to 10, still Neutral.
        Assert.Equal("2", row["Amount"]["Text"].Text.text);
        Click(panel.Container, "ConfirmBtn");
        Assert.True(done);
        Assert.Equal(1, ItemModel.Instance.GetInventoryItemAmount("rice"));
        var relation = SchoolModel.Instance.mUserData.RelationMap[1];
        Assert.Equal(10, relation.RelationValue);
        Assert.Equal(AllianceRelationLevel.Neutral, relation.Level);

        // An alliance far above the school's prestige takes a gift, once confirmed, as worth 1.
        SchoolModel.Instance.ChangePrestige(-100);
        panel = UIManager.Instance.OpenUnique(PanelEnum.AllianceGiftGiving, AllianceModel.Instance.GetAllianceData(1), (Action)(() => { }));
        Click(panel.Container[panel.Container["ItemList"].ItemList.GetItem(0)], "IncreaseBtn");
        Click(panel.Container, "ConfirmBtn");
        // Ten frames pass before the prompt panel is looked up, and ten more before the confirmed
        // gift is checked.
        Frames(10);
        var prompt = UIManager.Instance.GetUniquePanel(PanelEnum.Prompt);
        Assert.Equal("确定赠送以提升声望？", prompt.Container["Content"].TextMeshProUGUI.text);
        Click(prompt.Container, "ConfirmBtn");
        Frames(10);
        Assert.Equal(0, ItemModel.Instance.GetInventoryItemAmount("rice"));
        // Once confirmed, the single rice goes and the relation rises by exactly 1, from 10 to 11.
        Assert.Equal(11, SchoolModel.Instance.mUserData.RelationMap[1].RelationValue);

        // The demand changes in its time, and an open gift screen says so.
        UIManager.Instance.OpenUnique(PanelEnum.AllianceGiftGiving, AllianceModel.Instance.GetAllianceData(1), (Action)(() => { }));
        // The gift screen stays open while time runs to the alliance's NextDemandRefreshTime;
        // prompt is the unique prompt panel fetched earlier, now asking whether to keep giving.
        Quarters(AllianceModel.Instance.GetAllianceData(1).NextDemandRefreshTime - TimeModel.Instance.TotalQuarters);
        Frames(10);
        Assert.Equal("对方的需求已经变了，是否继续赠送？", prompt.Container["Content"].TextMeshProUGUI.text);
    }

    [Fact]
    public void AllianceEditorsPickAnAllianceSetRelationsBothWaysAndEditIntruders()
    {
        NewGame();
        int picked = 0;
        var select = UIManager.Instance.OpenUnique(PanelEnum.SelectAlliance, 0, (Action<int>)(id => picked = id));
        Assert.Equal(0, select.Container["Dropdown"].Dropdown.value);
        select.Container["Dropdown"].Dropdown.value = 2;
        Click(select.Container, "OKBtn");
        // The selector starts on index 0, and choosing index 2 passes alliance ID 1 to the
        // callback, so dropdown indices are not alliance IDs.
        Assert.Equal(1, picked);

        var info = AllianceModel.Instance.GetAllianceInfo(1);
        var relation = UIManager.Instance.OpenUnique(PanelEnum.EditorAllianceRelation, info, (Action)(() => { }));
        var row = relation.Container[relation.Container["RelationList"].ItemList.GetItem(0)];
        Assert.Equal("百姓", row["Alliance"].Text.text);
        Assert.Equal(7, row["Dropdown"].Dropdown.options.Count);
        Assert.Equal("泛泛之交", row["Dropdown"].Dropdown.options[row["Dropdown"].Dropdown.value].text);
        row["Dropdown"].Dropdown.value = row["Dropdown"].Dropdown.options.FindIndex(o => o.text == "同气连枝");
        Click(relation.Container, "OKBtn");
        // Row 0 is the alliance with ID -1. Its dropdown lists 7 levels, and picking 同气连枝 sets
        // Closest in both alliances' RelationMap, so the editor writes the relation both ways.
        Assert.Equal(AllianceRelationLevel.Closest, info.RelationMap[-1]);
        Assert.Equal(AllianceRelationLevel.Closest, AllianceModel.Instance.GetAllianceInfo(-1).RelationMap[1]);

        var intruder = UIManager.Instance.OpenUnique(PanelEnum.EditorAllianceIntruder, info, (Action)(() => { }));
        var list = intruder.Container["IntruderList"].ItemList;
        Click(intruder.Container, "AddLevelBtn");
        // AddLevelBtn appends a second wave, so the list goes from one row to 2.
        Assert.Equal(2, list.Count);
        var wave = intruder.Container[list.GetItem(1)];
        // Ending the edit of wave 1's level field with "2" writes Level 2 into IntruderList[1].
        wave["LevelInputField"].InputField.onEndEdit.Invoke("2");
        Assert.Equal(2, info.IntruderList[1].Level);
        var chr = intruder.Container[intruder.Container[list.GetItem(0)]["ChrItemList"].ItemList.GetItem(0)];
        // Wave 0 held one character, and removing it must leave that wave's ChrInfoIDList empty.
        Click(chr, "RemoveChrBtn");
        Assert.Empty(info.IntruderList[0].ChrInfoIDList);
    }
}
