/*
 * Exercises the world map through the entity screen, the pickers, trade, chest and editor panels
 * and the map models, checking player position, entity state, money, messages and saved files.
 * Every test begins with StartGame or NewGame; the local NewGame also records each text broadcast
 * on Map.AddMessage into mMessages, in order, so a test can read the last message or count those
 * one action added. Most interactions go through Interact with an entity ID and an action name,
 * after MoveTo puts the player in that entity's region. Save tests round-trip through the SaveGame
 * and LoadUserData broadcasts.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The world map: moving, entities, interactions (through the entity screen), the map editor,
/// random quests and the enemy message.
/// </summary>
public class MapTests : GameTest
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so this list starts empty every time.
    /// </summary>
    private readonly List<string> mMessages = new List<string>();

    private void NewGame()
    {
        // The listener is added after the base setup, so messages sent during setup are not
        // recorded.
        GameTest.NewGame();
        EventDispatcher.AddListener<string, string>("Map.AddMessage", (color, text) => mMessages.Add(text));
    }

    [Fact]
    public void PlayerMovesThroughTheRegionPickerAndTakesTheFerryForItsFare()
    {
        NewGame();
        var map = MapModel.Instance;
        // A new game puts the player at map 0, region 0 together with Wanderer_0.
        Assert.True(map.IsPlayerPosition("0", "0"));
        Assert.Contains("Wanderer_0", map.GetRegionInfo("0", "0").EntityIDList);

        // The region picker: map 0, region 2 (the ferry), OK moves the player there, with the
        // follower.
        MapEntityModel.Instance.SetFollower("Wanderer_0", true);
        // The callback is what OK runs with the chosen map and region; here it moves the player.
        var picker = UIManager.Instance.OpenUnique(PanelEnum.SelectAllRegion, "0", "0", (System.Action<string, string>)((loc, reg) => map.MoveTo(loc, reg, false)));
        // Dropdown index 2 stands for region "2" in this map's list.
        picker.Container["RegionDropdown"].Dropdown.value = 2;
        picker.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.True(map.IsPlayerPosition("0", "2"));
        Assert.Equal("2", Entity("Wanderer_0").RegionID);
        // The follower moved with the player: its RegionID is now "2" and it has left region 0's
        // entity list.
        Assert.DoesNotContain("Wanderer_0", map.GetRegionInfo("0", "0").EntityIDList);
        MapEntityModel.Instance.SetFollower("Wanderer_0", false);

        var preview = UIManager.Instance.OpenUnique(PanelEnum.RegionPreview, "0", "2");
        Assert.Equal("渡口", preview.Container["RegionNameText"].TextMeshProUGUI.text);
        Assert.Equal(2, preview.Container["EntityList"].ItemList.Count);

        // Adding the difference sets the money to exactly 15, whatever the start amount.
        ItemModel.Instance.AddMoney(15 - ItemModel.Instance.GetMoney());
        Interact("Boatman_0", "乘船");
        Assert.True(map.IsPlayerPosition("1", "0"));
        // 15 before and 5 after: the fare is 10.
        Assert.Equal(5, ItemModel.Instance.GetMoney());

        // Too poor for a second crossing: the player stays.
        map.MoveTo("0", "2", true);
        // With 5 left, below the fare of 10, the crossing is refused and the money stays
        // unchanged.
        Interact("Boatman_0", "乘船");
        Assert.True(map.IsPlayerPosition("0", "2"));
        Assert.Equal(5, ItemModel.Instance.GetMoney());
    }

    [Fact]
    public void EntitiesKeepTheirTimetableAndGoWhenPickedOrKilled()
    {
        NewGame();
        var info = MapEntityModel.Instance.GetEntityInfo("Wanderer");
        // A one-unit window with probability 100 at a fixed start; the wanderer is hidden after
        // the quarter check, so the current time lies outside it.
        info.TimeTableList.Add(new TimeTable { DateTime = new GameDateTime { Years = 1, Months = 1, Days = 1, Hours = 0 }, Duration = 1, Probability = 100 });
        EventDispatcher.Broadcast("Time.OnQuarterChanged");
        Assert.Equal(EntityState.Hide, Entity("Wanderer_0").State);
        // A very long duration makes the window cover the current time, so the next check shows
        // him again.
        info.TimeTableList[0].Duration = int.MaxValue / 2;
        EventDispatcher.Broadcast("Time.OnQuarterChanged");
        Assert.Equal(EntityState.Normal, Entity("Wanderer_0").State);
        // The wanderer is reset each day: a faint is over by the next day.
        Entity("Wanderer_0").State = EntityState.Comatose;
        EventDispatcher.Broadcast("Time.OnDayChanged");
        Assert.Equal(EntityState.Normal, Entity("Wanderer_0").State);

        // Three rice lie in the market: two are picked, then the last one.
        MapModel.Instance.MoveTo("0", "1", true);
        Interact("Rice_0", "拾取");
        var pick = UIManager.Instance.GetUniquePanel(PanelEnum.PickItem);
        // Two of the three rice are picked: 1 stays on the map entity and 2 land in the backpack
        // list for rice's item type.
        pick.Container["AmountInputField"].InputField.text = "2";
        pick.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.Equal(1, Entity("Rice_0").GetTarget<ItemData>().Amount);
        Assert.Equal(2, ItemModel.Instance.GetItemDataByID(ItemModel.Instance.mUserData.BackpackDict[ItemModel.Instance.GetItemInfoByID("rice").Type][0]).Amount);
        // Picking the last rice removes the entity itself and takes its ID out of the region's
        // list.
        Interact("Rice_0", "拾取");
        Assert.Null(Entity("Rice_0"));
        Assert.DoesNotContain("Rice_0", MapModel.Instance.GetRegionInfo("0", "1").EntityIDList);

        // A fainted guard is killed by a hit and leaves a corpse.
        Entity("Guard_0").State = EntityState.Comatose;
        // Only the fainted guard dies from a single hit; the corpse appears in the same region.
        Interact("Guard_0", "攻击");
        Assert.Null(Entity("Guard_0"));
        var corpseID = MapModel.Instance.GetRegionInfo("0", "1").EntityIDList.Find(id => Entity(id) is CorpseEntity);
        Assert.NotNull(corpseID);
        // Decapitate acts on InteractingEntity, so the corpse is set there by hand first; it marks
        // the corpse and drops a head item of type Head.
        MapModel.Instance.InteractingEntity = Entity(corpseID);
        MapInteractionModel.Instance.GeneralInteraction((int)GeneralInteractionType.Decapitate);
        Assert.True(Entity(corpseID).GetTarget<CorpseData>().Decapitated);
        var headID = MapModel.Instance.GetRegionInfo("0", "1").EntityIDList.Find(id => Entity(id).InfoID == "head");
        Assert.Equal(SelfMadeType.Head, Entity(headID).GetTarget<ItemData>().SelfMadeData.Type);
    }

    [Fact]
    public void TalkSwitchGiveRecruitAndSpecialInteractionDoTheirWork()
    {
        NewGame();
        MapModel.Instance.MoveTo("0", "1", true);
        Interact("Guard_0", "交谈");
        Assert.Contains(mMessages, m => m.Contains("此处不许逗留"));

        MapModel.Instance.MoveTo("1", "10", true);
        Interact("Chest_0", "打开");
        Assert.True(Entity("Chest_0").GetTarget<EnvironmentObjData>().IsOn);
        Assert.Contains("你打开了木箱。", mMessages);
        Interact("Chest_0", "合上");
        Assert.False(Entity("Chest_0").GetTarget<EnvironmentObjData>().IsOn);

        MapModel.Instance.MoveTo("0", "0", true);
        MapModel.Instance.InteractingEntity = Entity("Wanderer_0");
        // The entity screen shows the entity set as interacting just before; its first special
        // interaction is read and clicked.
        var panel = UIManager.Instance.OpenUnique(PanelEnum.EntityDetail);
        var special = panel.Container[panel.Container["SpecialInteractionList"].ItemList.GetItem(0)];
        Assert.Equal("请教", special["Name"].TextMeshProUGUI.text);
        special.Button.OnPointerClick(null);
        // The special interaction's effect is seen only through trigger variable 4 becoming 1.
        Assert.Equal(1, TriggerModel.Instance.GetVariableValue(4));

        // Asking the idle man something he does not know gets a stock answer.
        int said = mMessages.Count;
        Interact("Wanderer_0", "打听");
        var say = UIManager.Instance.GetUniquePanel(PanelEnum.Say);
        say.Container["ContentInputField"].InputField.text = "少林寺";
        say.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.Equal(said + 2, mMessages.Count);
        Assert.Contains("少林寺", mMessages[said]);

        // A gift of money pleases the idle man: 20 gives 2 favour.
        ItemModel.Instance.AddMoney(100 - ItemModel.Instance.GetMoney());
        var wanderer = Entity("Wanderer_0").GetTarget<Character>();
        int favor = wanderer.GetCurrentValue(CharacterPropertyType.Favor);
        Interact("Wanderer_0", "给予");
        var give = (PanelSelectBackpack)UIManager.Instance.GetUniquePanel(PanelEnum.SelectBackpack);
        give.MoneyToggle.isOn = true;
        give.mInput.text = "20";
        give.Container["ConfirmBtn"].Button.OnPointerClick(null);
        Assert.Equal(80, ItemModel.Instance.GetMoney());
        Assert.Equal(favor + 2, wanderer.GetCurrentValue(CharacterPropertyType.Favor));

        // Recruiting the idle man puts him on the school's enrol list.
        panel = UIManager.Instance.OpenUnique(PanelEnum.EntityDetail);
        panel.Container["Enroll"].Button.OnPointerClick(null);
        Assert.Contains("Wanderer_0", SchoolModel.Instance.mUserData.EnrollEntityIDList);
    }

    [Fact]
    public void StealingFromAFaintedGuardEitherTakesTheItemOrIsCaught()
    {
        NewGame();
        MapModel.Instance.MoveTo("0", "1", true);
        var guard = (CharacterEntity)Entity("Guard_0");
        // The sword's data ID is kept so its owner can be checked after the theft, which may fail.
        int swordID = guard.BackPackList[0];
        guard.State = EntityState.Comatose;
        Interact("Guard_0", "偷窃");
        var panel = UIManager.Instance.GetUniquePanel(PanelEnum.SelectStolenItem);
        var item = panel.Container[panel.Container["ItemList"].ItemList.GetItem(0)];
        Assert.Contains("铁剑", item["Name"].Text.text);
        item.Toggle.isOn = true;
        Assert.EndsWith("%", panel.Container["RateText"].Text.text);
        panel.Container["ConfirmBtn"].Button.OnPointerClick(null);

        // The outcome is random, so both branches are checked: a theft moves the sword into the
        // player's backpack and leaves the criminal value at 0, while being caught leaves the
        // sword and raises it to 1. The stealing flag is cleared either way.
        bool stolen = !guard.BackPackList.Contains(swordID);
        Assert.Equal(stolen, ItemModel.Instance.mUserData.BackpackDict[ItemModel.Instance.GetItemInfoByID("iron_sword").Type].Contains(swordID));
        Assert.Equal(stolen ? 0 : 1, CriminalModel.Instance.mUserData.CriminalValue);
        Assert.Equal(0, (int)(MapModel.Instance.CurrentState & MapPlayerState.Stealing));
    }

    [Fact]
    public void HitGuardAttacksAndTheEnemyMessageStartsTheBattle()
    {
        NewGame();
        MapModel.Instance.MoveTo("0", "1", true);
        // Attacking a guard who has not fainted raises the criminal value to 1, opens the enemy
        // message and lists the guard as the player's enemy.
        Interact("Guard_0", "攻击");
        Assert.Equal(1, CriminalModel.Instance.mUserData.CriminalValue);
        var message = UIManager.Instance.GetUniquePanel(PanelEnum.MapEnemyMessage);
        Assert.True(message.isOpen);
        Assert.Contains(Entity("Guard_0"), MapModel.Instance.mPlayerEnemyList);

        int guardChrID = Entity("Guard_0").TargetID;
        message.Container["BattleBtn"].Button.OnPointerClick(null);
        // Two frames pass so the battle is up before it is checked.
        Frames(2);
        Assert.Equal(BattleType.Kill, BattleManager.Instance.BattleType);
        Assert.NotNull(BattleManager.Instance.GetEntityByChrID(guardChrID));
        Assert.NotNull(BattleManager.Instance.GetEntityByChrID(CharacterModel.Instance.mUserData.LeaderChrID));
        Assert.False(message.isOpen);
        // Starting the battle closes the message, clears the enemy list and sets the map state
        // back to Idle.
        Assert.Empty(MapModel.Instance.mPlayerEnemyList);
        Assert.Equal(MapPlayerState.Idle, MapModel.Instance.CurrentState);
    }

    [Fact]
    public void CompetingWithTheIdleManStartsACompeteBattleOfThePickedCharacter()
    {
        NewGame();
        Interact("Wanderer_0", "切磋");
        var select = (PanelSelectCharacter)UIManager.Instance.GetUniquePanel(PanelEnum.SelectCharacter);
        // The first character offered is the one that goes into the compete battle.
        select.OnChrSelected(0, true);
        select.OnOKBtnClick();
        var message = UIManager.Instance.GetUniquePanel(PanelEnum.MapEnemyMessage);
        message.Container["BattleBtn"].Button.OnPointerClick(null);
        Assert.Equal(BattleType.Compete, BattleManager.Instance.BattleType);
        Assert.NotNull(BattleManager.Instance.GetEntityByChrID(Entity("Wanderer_0").TargetID));
    }

    [Fact]
    public void RandomQuestIsGeneratedAndTalkingToItsEntityFinishesIt()
    {
        NewGame();
        var quests = RandomQuestModel.Instance;
        var quest = quests.GenerateQuestData();
        // With the start map, the Visit quest always picks Guard_0, and its message shows the
        // guard's display name.
        Assert.Equal(new[] { "Guard_0" }, quest.EntityIDList);
        Assert.Contains("Guard_0托人带话，想见你一面。".Replace("Guard_0", Entity("Guard_0").GetName()), mMessages);
        int prestige = SchoolModel.Instance.mUserData.Prestige;

        MapModel.Instance.MoveTo("0", "1", true);
        Interact("Guard_0", "交谈");
        Assert.Empty(quests.GetAllQuestDataMap());
        // Talking to the quest's entity ends the quest, removing it from the map, and adds 5
        // prestige.
        Assert.Equal(prestige + 5, SchoolModel.Instance.mUserData.Prestige);
        Assert.Contains(Entity("Guard_0").GetName() + "道：多谢你来看我。", mMessages);
    }

    [Fact]
    public void ASavedGameBringsBackThePlayerAndEachEntityAsItsKind()
    {
        NewGame();
        MapModel.Instance.MoveTo("1", "10", true);
        // The chest is switched on so the reload has a changed state to bring back.
        Entity("Chest_0").Switch();
        int swordID = ((CharacterEntity)Entity("Guard_0")).BackPackList[0];
        // An entity made in play (dropped rice) is saved with the place it was put as its origin.
        ItemModel.Instance.CreateItemInBackpack("rice", 1);
        ItemModel.Instance.DropItemInMap(ItemModel.Instance.GetItemDataByID(ItemModel.Instance.mUserData.BackpackDict[(int)ItemType.CookedFood][0]), 1, "1", "10", false);
        // Slot 1 holds this state; loading slot 0 puts the player back at the start position, so
        // the later load of slot 1 must restore region 1/10 from the file.
        EventDispatcher.Broadcast("SaveGame", 1);
        EventDispatcher.Broadcast("LoadUserData", 0);
        Assert.True(MapModel.Instance.IsPlayerPosition("0", "0"));

        EventDispatcher.Broadcast("LoadUserData", 1);
        Assert.True(MapModel.Instance.IsPlayerPosition("1", "10"));
        Assert.True(Entity("Chest_0").GetTarget<EnvironmentObjData>().IsOn);
        Assert.Equal(swordID, ((CharacterEntity)Entity("Guard_0")).BackPackList[0]);
        // The dropped rice comes back as an ItemEntity.
        Assert.IsType<ItemEntity>(Entity("Rice_0"));
        Assert.Contains("Chest_0", MapModel.Instance.GetRegionInfo("1", "10").EntityIDList);
        EventDispatcher.Broadcast("SaveGame", 2);
        // Reads the entity dictionary out of a slot's saved MapEntity file as raw JSON text.
        string Saved(int slot) => System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Root, "Saves", "Archive" + slot, "MapEntity", "MapEntity.json"))).RootElement.GetProperty("mEntityDataDict").GetRawText();
        // Saving again after a load writes the same entity data as before, so a load followed by a
        // save keeps every entity.
        Assert.Equal(Saved(1), Saved(2));
    }

    [Fact]
    public void MapEditorAddsRenamesAndSavesARegionThatAReloadShows()
    {
        StartGame();
        var editor = (PanelMapEditor)UIManager.Instance.OpenUnique(PanelEnum.MapEditor);
        editor.OnRegionBtnClick("1", "0");
        editor.OnNewRegionBtnClick();
        // Regions are listed in number order: the new "2" goes before "10".
        var options = editor.Container["RegionDropdown"].Dropdown.options;
        // The dropdown text is split at '-' and only the part before it is compared.
        Assert.Equal(new[] { "0", "2", "10" }, options.ConvertAll(o => o.text.Split('-')[0]));
        // The new region "2" is renamed to "Hut"; the reload below shows the new ID and no "2".
        Assert.True(MapModel.Instance.SetRegionID("1", "2", "Hut"));
        // The last region (10) stays selected; linking north of it to a new region through the
        // region picker adds both exits.
        editor.OnExitEditBtn(1);
        var picker = UIManager.Instance.GetUniquePanel(PanelEnum.SelectRegion);
        // The picker lists the map's three regions.
        Assert.Equal(3, picker.Container["RegionList"].ItemList.Count);
        picker.Container["NewBtn"].Button.OnPointerClick(null);
        var exit = MapModel.Instance.GetRegionInfo("1", "10").GetExitInfo(1, null);
        // The new region's exit 6 leads back to 10, so the link was made in both directions.
        Assert.Equal("10", MapModel.Instance.GetRegionInfo("1", exit.RegionID).GetExitInfo(6, null).RegionID);
        editor.OnSaveMapBtnClick();

        // Reloading the game data from the saved map shows the rename reached the file.
        MapModel.Instance.LoadGameData();
        Assert.NotNull(MapModel.Instance.GetRegionInfo("1", "Hut"));
        Assert.Null(MapModel.Instance.GetRegionInfo("1", "2"));
    }

    [Fact]
    public void RenamingAnEntityInfoUpdatesRandomQuestWeightsAndSaves()
    {
        StartGame();
        var quest = RandomQuestModel.Instance.GetQuestInfo("Visit");
        // A weight set under "Guard" must move to the new key when the entity info is renamed.
        quest.EntityInfoList[0].mEntityInfoWeightMap["Guard"] = 2;
        Assert.True(MapEntityModel.Instance.SetEntityInfoID("Guard", "Watchman"));
        Assert.Equal(2, quest.EntityInfoList[0].mEntityInfoWeightMap["Watchman"]);
        // Revert reloads the quest data; "Watchman" still being there shows the rename was saved.
        RandomQuestModel.Instance.Revert();
        Assert.True(RandomQuestModel.Instance.GetQuestInfo("Visit").EntityInfoList[0].mEntityInfoWeightMap.ContainsKey("Watchman"));
    }

    [Fact]
    public void EnvironmentObjEditorShowsTheCatalogAndAddsASavedObject()
    {
        StartGame();
        var editor = UIManager.Instance.OpenUnique(PanelEnum.EnvironmentObjEditor);
        var tree = editor.Container["CatalogTree"].TreeView;
        var catalog = tree.mRootNodes.Find(node => node.mText == "容器");
        tree.Select(catalog.Children[0]);
        // Selecting the catalog's first child fills the info fields, and its ID reads "Chest".
        Assert.Equal("Chest", editor.Container["InfoRoot"]["ID"].InputField.text);

        editor.Container["NewObjBtn"].Button.OnPointerClick(null);
        // The new object joins the selected catalog as its second child, gets ID "2" and appears
        // as an EnvironmentObj entity info after a reload, so it was saved on both sides.
        Assert.Equal(2, catalog.Children.Count);
        Assert.Equal("容器", EnvironmentObjModel.Instance.GetEnvObjInfo("2").Catalog);
        MapEntityModel.Instance.LoadGameData();
        Assert.Equal(MapEntityType.EnvironmentObj, MapEntityModel.Instance.GetEntityInfo("2").Type);
    }

    [Fact]
    public void QuestEditorAddsAStageThatIsSavedAndTheWellInformedTellOfRandomQuests()
    {
        NewGame();
        var editor = UIManager.Instance.OpenUnique(PanelEnum.EditorQuest);
        editor.Container["AddTextItemBtn"].Button.OnPointerClick(null);
        editor.Container["SaveBtn"].Button.OnPointerClick(null);
        QuestModel.Instance.LoadGameData();
        // After saving and reloading, Q1 has three stages.
        Assert.Equal(3, QuestModel.Instance.GetQuestInfo("Q1").QuestStages.Count);

        var randomEditor = UIManager.Instance.OpenUnique(PanelEnum.EditorRandomQuest);
        randomEditor.Container["AddStageItemBtn"].Button.OnPointerClick(null);
        Assert.Equal(2, randomEditor.Container["StageItemList"].ItemList.Count);
        randomEditor.Container["SaveBtn"].Button.OnPointerClick(null);
        randomEditor.Container["RevertBtn"].Button.OnPointerClick(null);
        // After save and revert, the added stage's PreStage reads 0.
        Assert.Equal(0, RandomQuestModel.Instance.GetQuestInfo("Visit").QuestStages[1].PreStage);

        RandomQuestModel.Instance.GenerateQuestData();
        var ask = UIManager.Instance.OpenUnique(PanelEnum.AskRandomQuest, Entity("Wanderer_0"));
        var list = ask.Container["RandomQuestList"].ItemList;
        // The wanderer lists the one generated quest, and clicking it gives a rumour message.
        Assert.Equal(1, list.Count);
        ask.Container[list.GetItem(0)].Button.OnPointerClick(null);
        Assert.Contains(mMessages, m => m.StartsWith("听说") && m.EndsWith("清河镇集市"));

        // Two pastes of a copied region weight are two entries: editing one leaves the other.
        randomEditor.Container["AddQuestMapRegionBtn"].Button.OnPointerClick(null);
        var weights = RandomQuestModel.Instance.GetQuestInfo("Visit").MapRegionList[0].MapRegionWeightList;
        // A row of weight 5 is put in by hand as the copy source.
        weights.Add(new MapRegion { MapID = "0", RegionID = "0", Weight = 5 });
        foreach (var btn in new[] { "CopyMapRegionWeightBtn", "PasteMapRegionWeightBtn", "PasteMapRegionWeightBtn" })
            randomEditor.Container[btn].Button.OnPointerClick(null);
        var rows = randomEditor.Container["MapRegionWeightItemList"].ItemList;
        randomEditor.Container[rows.GetItem(2)]["WeightInputField"].InputField.onEndEdit.Invoke("9");
        // One copy and two pastes give three rows; setting the third to 9 leaves the others at 5,
        // so each paste is its own entry.
        Assert.Equal(new[] { 5, 5, 9 }, weights.ConvertAll(w => w.Weight));
    }

    [Fact]
    public void WhatIsPutIntoTheChestIsListedAndTakenBackOutAsFarAsTheBackpacksLoadAllows()
    {
        NewGame();
        var leader = CharacterModel.Instance.GetLeader();
        ItemModel.Instance.CreateItemInBackpack("rice", 2);
        // Money is set to 30 so that putting 20 in leaves 10 and taking it out gives 30 back.
        ItemModel.Instance.AddMoney(30 - ItemModel.Instance.GetMoney());
        MapModel.Instance.MoveTo("1", "10", true);
        Interact("Chest_0", "放入");
        var put = (PanelSelectBackpack)UIManager.Instance.GetUniquePanel(PanelEnum.SelectBackpack);
        // The rice is the first and only backpack item here; 2 is put in.
        put.mItemList.GetItem(0).GetComponent<UnityEngine.UI.Toggle>().isOn = true;
        put.mInput.text = "2";
        put.Container["ConfirmBtn"].Button.OnPointerClick(null);
        var chest = (EnvironmentEntity)Entity("Chest_0");
        Assert.Equal(2, ItemModel.Instance.GetItemDataByID(chest.BackPackList[0]).Amount);
        Interact("Chest_0", "查看");
        Assert.Contains(mMessages, m => m.Contains(ItemModel.Instance.GetItemNameWithUnitByDataID(chest.BackPackList[0], 2)));

        Interact("Chest_0", "放入");
        put.MoneyToggle.isOn = true;
        put.mInput.text = "20";
        put.Container["ConfirmBtn"].Button.OnPointerClick(null);
        Assert.Equal(10, ItemModel.Instance.GetMoney());
        // The money goes into the chest as a second entry of its own.
        Assert.Equal(2, chest.BackPackList.Count);

        Interact("Chest_0", "取出");
        var panel = UIManager.Instance.GetUniquePanel(PanelEnum.Container);
        var list = panel.Container["ItemList"].ItemList;
        Assert.Equal(2, list.Count);
        // A backpack at its load takes no rice.
        int load = leader.GetCurrentValue(CharacterPropertyType.MaxLoad);
        // The limit is set to the current load plus 1, which the two rice exceed, so the click is
        // refused with the message checked below and the chest keeps both entries.
        leader.SetStatRawValue(CharacterPropertyType.MaxLoad, ItemModel.Instance.CurrentBackpackLoad + 1);
        panel.Container[list.GetItem(0)].Button.OnPointerClick(null);
        Assert.Equal("你拿不动了", mMessages[mMessages.Count - 1]);
        Assert.Equal(2, chest.BackPackList.Count);

        leader.SetStatRawValue(CharacterPropertyType.MaxLoad, load);
        // Each click removes the row it took, so GetItem(0) reaches the next entry on the second
        // click.
        panel.Container[list.GetItem(0)].Button.OnPointerClick(null);
        panel.Container[list.GetItem(0)].Button.OnPointerClick(null);
        Assert.Empty(chest.BackPackList);
        Assert.Equal(0, list.Count);
        Assert.Equal(30, ItemModel.Instance.GetMoney());
        Assert.Equal(2, ItemModel.Instance.GetItemDataByID(ItemModel.Instance.mUserData.BackpackDict[ItemModel.Instance.GetItemInfoByID("rice").Type][0]).Amount);
    }

    [Fact]
    public void TheBlacksmithSellsHisGoodsForTheirValueAndBuysThePlayersWithinHisMoney()
    {
        NewGame();
        MapModel.Instance.MoveTo("0", "1", true);
        Interact("Blacksmith_0", "交易");
        var shop = ShopModel.Instance.GetShopData("Blacksmith");
        var panel = UIManager.Instance.GetUniquePanel(PanelEnum.Trade);
        var goods = panel.Container["GoodsList"].ItemList;
        var backpack = panel.Container["BackpackList"].ItemList;
        // Returns the first row whose name contains the given text, or null when none does.
        TransformContainer Row(ItemList list, string name)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var row = panel.Container[list.GetItem(i)];
                if (row["Name"].TextMeshProUGUI.text.Contains(name)) return row;
            }
            return null;
        }
        Assert.Equal(shop.GoodsList.Count, goods.Count);
        int count = goods.Count;
        Assert.Equal("50", Row(goods, "铁剑")["Price"].TextMeshProUGUI.text);

        // Too poor for a sword: nothing changes hands.
        ItemModel.Instance.AddMoney(40 - ItemModel.Instance.GetMoney());
        Row(goods, "铁剑").Button.OnPointerClick(null);
        Assert.EndsWith("不够", mMessages[mMessages.Count - 1]);
        Assert.Equal(40, ItemModel.Instance.GetMoney());
        Assert.Equal(count, shop.GoodsList.Count);
        Assert.Null(Row(backpack, "铁剑"));

        // 60 pays the 50: 10 is left and the shop goes from 1000 to 1050.
        ItemModel.Instance.AddMoney(20);
        Row(goods, "铁剑").Button.OnPointerClick(null);
        Assert.Equal(10, ItemModel.Instance.GetMoney());
        Assert.Equal(1050, shop.CurrentMoney);
        Assert.Equal(count - 1, shop.GoodsList.Count);
        Assert.Equal("10", panel.Container["MoneyText"].TextMeshProUGUI.text);

        // The blacksmith buys it back, and not when he cannot pay for it.
        shop.CurrentMoney = 40;
        Row(backpack, "铁剑").Button.OnPointerClick(null);
        Assert.Equal(10, ItemModel.Instance.GetMoney());
        shop.CurrentMoney = 1050;
        // With 1050 the shop pays 50: the player has 60 again, the shop 1000, and the sword is
        // back in its goods.
        Row(backpack, "铁剑").Button.OnPointerClick(null);
        Assert.Equal(60, ItemModel.Instance.GetMoney());
        Assert.Equal(1000, shop.CurrentMoney);
        Assert.Equal(count, shop.GoodsList.Count);
        Assert.Null(Row(backpack, "铁剑"));
    }

    [Fact]
    public void TheIdleManIsTalkedToAndTakesAnItemWorthTenOrMore()
    {
        NewGame();
        var wanderer = Entity("Wanderer_0").GetTarget<Character>();
        int favor = wanderer.GetCurrentValue(CharacterPropertyType.Favor);
        // The first talk moves the story quest on; the next is the idle man's own.
        Interact("Wanderer_0", "交谈");
        Interact("Wanderer_0", "交谈");
        var select = UIManager.Instance.GetUniquePanel(PanelEnum.SelectCharacter);
        // The first character in the picker's list is chosen for the talk.
        select.Container[select.Container["ChrItemlist"].ItemList.GetItem(0)].Toggle.isOn = true;
        select.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.NotEqual(favor, wanderer.GetCurrentValue(CharacterPropertyType.Favor));

        // A salve worth 20 is taken and pleases him by 2.
        favor = wanderer.GetCurrentValue(CharacterPropertyType.Favor);
        // The salve is the only medicine, so an empty medicine list shows it was given away.
        ItemModel.Instance.CreateItemInBackpack("jinchuang", 1);
        Interact("Wanderer_0", "给予");
        var give = (PanelSelectBackpack)UIManager.Instance.GetUniquePanel(PanelEnum.SelectBackpack);
        give.mItemList.GetItem(0).GetComponent<UnityEngine.UI.Toggle>().isOn = true;
        give.mInput.text = "1";
        give.Container["ConfirmBtn"].Button.OnPointerClick(null);
        Assert.Empty(ItemModel.Instance.mUserData.BackpackDict[(int)ItemType.Medicine]);
        Assert.Equal(favor + 2, wanderer.GetCurrentValue(CharacterPropertyType.Favor));
    }

    [Fact]
    public void TheBountyBoardTheWellInformedGuardAndTheCartAreReachedInPlay()
    {
        NewGame();
        MapModel.Instance.MoveTo("0", "0", true);
        Interact("BountyBoard_0", "查看");
        Assert.True(UIManager.Instance.GetUniquePanel(PanelEnum.BountyBoard).isOpen);
        MapModel.Instance.MoveTo("0", "1", true);
        Interact("Guard_0", "打听");
        Assert.True(UIManager.Instance.GetUniquePanel(PanelEnum.AskRandomQuest).isOpen);
        MapModel.Instance.MoveTo("0", "2", true);
        // No assertion follows: the test only needs this interaction to run without throwing.
        Interact("Boatman_0", "乘车");
    }
}
