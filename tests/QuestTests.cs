/*
 * Runs the game's condition functions and triggers against a fresh save. Fn builds a
 * CustomFunction whose arguments can be other Fn nodes, so a check reads its inputs when it runs.
 * Check executes one condition against a Context from ContextModel and returns its boolean. The
 * story test watches quest stage, prestige and the prompts shown. The battle test hooks counters
 * onto the battle events and checks their run counts once the fight is over.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The scripted events and conditions: the shipped story quest moved on by its triggers, the
/// checks on characters, items, quests, entities, places and alliances, and the battle events.
/// </summary>
public class QuestTests : GameTest
{
    private static bool Check(CustomFunction condition, Context context)
    {
        // The return data is pooled, so BoolValue is read before the data goes back through
        // RecycleReturnData.
        var data = condition.Execute(context);
        bool result = data.BoolValue;
        FunctionModel.Instance.RecycleReturnData(data);
        return result;
    }

    private static int Stage(string questID) => QuestModel.Instance.mUserData.QuestDataMap[questID].Stage;

    [Fact]
    public void TheStoryQuestMovesOnByItsTriggersWhenTheWandererIsTalkedTo()
    {
        NewGame();
        var prompts = new List<string>();
        // Only the prompt text is recorded, so the asserts compare the messages in the order they
        // were shown.
        EventDispatcher.AddListener<string, string, Action, bool>("Prompt.ShowPrompt", (title, text, ok, cancel) => prompts.Add(text));
        Assert.Equal(0, Stage("Q1"));
        // The prestige before the talk is the baseline for the +20 the quest's last stage pays.
        int prestige = SchoolModel.Instance.GetPrestige();

        // At stage 0 talking to the wanderer (Q1Visit: CheckQuestStage, SetQuestStage) moves the
        // quest to its last stage, which pays its prestige; its QuestEvent trigger (Q1Return) says
        // farewell.
        Interact("Wanderer_0", "交谈");
        Assert.Equal(1, Stage("Q1"));
        Assert.Equal(prestige + 20, SchoolModel.Instance.GetPrestige());
        Assert.Equal(new[] { "散人道：江湖路远，先回门派去吧。" }, prompts);

        // Past stage 0 the condition fails: talking again changes nothing.
        Interact("Wanderer_0", "交谈");
        Assert.Equal(1, Stage("Q1"));
        Assert.Equal(prestige + 20, SchoolModel.Instance.GetPrestige());
        // No second prompt appears, so the trigger did not fire again.
        Assert.Single(prompts);
    }

    [Fact]
    public void ChecksReadCharactersItemsQuestsEntitiesPlacesAndAlliances()
    {
        var leader = NewGame();
        var context = ContextModel.Instance.GetContext();
        // Run wraps Fn and Check so that each line states just the condition and its arguments.
        bool Run(string type, params object[] args) => Check(Fn(type, args), context);
        // The wanderer is a function node, not a Character, so each check looks it up again.
        var wanderer = Fn("GetCharacterFromEntityData", "Wanderer_0");

        // Work: the leader farms at the school, then travels.
        CharacterModel.Instance.ScheduleChr(leader.ID, DispatchType.Cultivate);
        Assert.True(Run("CheckCharacterDispatch", Fn("GetLeader"), (int)DispatchType.Cultivate));
        Assert.True(Run("CheckCharacterSchedule", Fn("GetLeader"), (int)DispatchType.Cultivate));
        Assert.False(Run("CheckCharacterDispatch", Fn("GetLeader"), (int)DispatchType.Mine));
        Assert.True(Run("CheckCharacterInSchool", Fn("GetLeader")));
        // Once the dispatch is Travel, the leader no longer counts as in the school.
        SchoolModel.Instance.GetWorkData(leader.ID).Dispatch = DispatchType.Travel;
        Assert.False(Run("CheckCharacterInSchool", Fn("GetLeader")));
        Assert.False(Run("CheckCharacterInSchool", wanderer));

        // Stats, crafts and martial skills compared; a skill not learnt is level 0.
        int hp = leader.GetCurrentValue(CharacterPropertyType.HP);
        Assert.True(Run("CheckSpecificCharacterAttribute", Fn("GetLeader"), (int)CharacterPropertyType.HP, (int)CompareType.Equal, hp, ""));
        Assert.False(Run("CheckSpecificCharacterAttribute", Fn("GetLeader"), (int)CharacterPropertyType.HP, (int)CompareType.Larger, hp, ""));
        leader.ChangeSkillLevel((int)SkillType.Mining, 3, ValueAlterMode.Set);
        Assert.True(Run("CheckSpecificCharacterSkill", Fn("GetLeader"), (int)SkillType.Mining, (int)CompareType.LargerEqual, 3, ""));
        leader.ChangeMartialSkillLevel("changquan", 2);
        Assert.True(Run("CheckSpecificCharacterMartialSkill", Fn("GetLeader"), "changquan", (int)CompareType.Equal, 2, ""));
        // A skill that was never learnt compares as level 0.
        Assert.True(Run("CheckSpecificCharacterMartialSkill", wanderer, "nothing", (int)CompareType.Equal, 0, ""));

        // The player is the leader; the list conditions read each member as the enumerated one.
        var recruit = CharacterModel.Instance.AddChrFromInfo("hero");
        CharacterModel.Instance.AddPlayerChr(recruit);
        var members = Fn("GetPlayerCharacterList");
        Assert.True(Run("IsPlayer", Fn("GetLeader")));
        Assert.False(Run("IsPlayer", wanderer));
        Assert.True(Run("CheckCharacterListContainCharacter", members, Fn("GetCharacterByID", recruit.ID)));
        Assert.False(Run("CheckCharacterListContainCharacter", members, wanderer));
        Assert.True(Run("AnyCharacterListCondition", members, Fn("IsPlayer", Fn("GetEnumCharacter"))));
        // Any holds because the leader is a player; All fails because the recruit is not.
        Assert.False(Run("AllCharacterListCondition", members, Fn("IsPlayer", Fn("GetEnumCharacter"))));
        // Every member compares to alliance -1, the same ID whose relation map is set below.
        Assert.True(Run("AllCharacterListCondition", members, Fn("CompareCharacterFamily", Fn("GetEnumCharacter"), -1)));

        // The school's relation with an alliance, and a character's alliance's.
        Assert.True(Run("CheckPlayerFamilyRelation", 1, (int)CompareType.Equal, (int)AllianceRelationLevel.Neutral, ""));
        // Setting the relation value to 100 reaches at least Friendly.
        SchoolModel.Instance.ChangeAllianceRelationValue(1, 100, ValueAlterMode.Set, false);
        Assert.True(Run("CheckPlayerFamilyRelation", 1, (int)CompareType.LargerEqual, (int)AllianceRelationLevel.Friendly, ""));
        // Marking alliance -1 hostile to alliance 1 makes the leader's alliance relation read
        // below Neutral.
        AllianceModel.Instance.GetAllianceData(-1).RelationMap[1] = AllianceRelationLevel.Hostile;
        Assert.True(Run("CheckCharacterFamilyRelation", Fn("GetLeader"), 1, (int)CompareType.Less, (int)AllianceRelationLevel.Neutral, ""));

        // Quests (one not taken is at -1) and trigger switches.
        Assert.True(Run("CheckQuestStage", "Q1", 0, ""));
        // A quest that was never taken reads stage -1, and so does one set back to -1.
        Assert.True(Run("CheckQuestStage", "Other", -1, ""));
        QuestModel.Instance.SetQuestStage("Q1", -1);
        Assert.True(Run("CheckQuestStage", "Q1", -1, ""));
        Assert.True(Run("CheckSwitchStatus", "HourBell", true));
        TriggerModel.Instance.SetTriggerState("HourBell", false);
        Assert.True(Run("CheckSwitchStatus", "HourBell", false));

        // Entities and places: by ID typed in, or handed on by the event.
        Assert.True(Run("CheckEntityInfo", "Wanderer_0", "Wanderer"));
        Assert.True(Run("CheckEntityType", "Wanderer_0", (int)MapEntityType.Character));
        // A place is given as "map/region": the wanderer is in region 0 of map 0, not region 1.
        Assert.True(Run("CheckMapRegion", "Wanderer_0", "0/0"));
        Assert.False(Run("CheckMapRegion", "Wanderer_0", "0/1"));
        Assert.True(Run("CheckMap", "Wanderer_0", "0"));
        Assert.True(Run("CheckEntityState", "Wanderer_0", (int)EntityState.Normal));
        Assert.False(Run("CheckEntityFollow", "Wanderer_0"));
        MapEntityModel.Instance.SetFollower("Wanderer_0", true);
        // The entity is placed in the context so that Fn("TriggerMapEntity") finds it, as an event
        // would.
        context.SetObjectArg(ContextArgType.TriggerMapEntity, Entity("Wanderer_0"));
        Assert.True(Run("CheckEntityFollow", Fn("TriggerMapEntity")));

        // Items: the one handed on, a given one, and the corpse and head a killed guard leaves.
        ItemModel.Instance.CreateItemInBackpack("rice", 1);
        var rice = ItemModel.Instance.GetItemDataByID(ItemModel.Instance.mUserData.BackpackDict[ItemModel.Instance.GetItemInfoByID("rice").Type][0]);
        context.SetObjectArg(ContextArgType.ManipulatedItem, rice);
        Assert.True(Run("CheckItemInfo", Fn("ManipulatedItem"), "rice"));
        Assert.True(Run("CheckGivenItem", "rice"));
        Assert.True(Run("CheckItemType", Fn("ManipulatedItem"), ItemModel.Instance.GetItemInfoByID("rice").Type));
        Assert.False(Run("CheckHeadChrInfo", Fn("ManipulatedItem"), "guard"));
        // The guard is in region 1 of map 0, so the player moves there first.
        MapModel.Instance.MoveTo("0", "1", true);
        string guardInfoID = Entity("Guard_0").GetTarget<Character>().InfoID;
        // A comatose guard that is attacked leaves a corpse entity in the region.
        Entity("Guard_0").State = EntityState.Comatose;
        Interact("Guard_0", "攻击");
        var corpseID = MapModel.Instance.GetRegionInfo("0", "1").EntityIDList.Find(id => Entity(id) is CorpseEntity);
        Assert.True(Run("CheckCorpseChrInfo", corpseID, guardInfoID));
        Assert.False(Run("CheckCorpseChrInfo", "Wanderer_0", guardInfoID));
        MapModel.Instance.InteractingEntity = Entity(corpseID);
        // Decapitate acts on the interacting entity, so the corpse is set as that entity first.
        MapInteractionModel.Instance.GeneralInteraction((int)GeneralInteractionType.Decapitate);
        var headID = MapModel.Instance.GetRegionInfo("0", "1").EntityIDList.Find(id => Entity(id).InfoID == "head");
        context.SetObjectArg(ContextArgType.TriggerMapEntity, Entity(headID));
        // The head is put in the context as TriggerMapEntity and read back through
        // TriggerItemEntity.
        Assert.True(Run("CheckHeadChrInfo", Fn("TriggerItemEntity"), guardInfoID));
        // The context is returned to ContextModel once the checks are done.
        ContextModel.Instance.Recycle(context);
    }

    [Fact]
    public void BattleEventsRunTheirTriggersThroughAFight()
    {
        var my = NewGame();
        // One trigger a variable: each counts its runs, made live as a dynamic trigger of its events.
        int variable = 100;
        var counters = new Dictionary<string, int>();
        // Each call makes a trigger that adds 1 to a fresh variable (101, 102 and so on) and runs
        // on any of the given events; counters maps the name to that variable.
        void Count(string name, params CustomFunction[] events)
        {
            var trigger = TriggerModel.Instance.CreateTrigger();
            trigger.mActions.Add(Fn("SetVariable", ++variable, (int)ValueAlterMode.Increase, 1));
            TriggerModel.Instance.AddDynamicTrigger(trigger.ID, new List<CustomFunction>(events));
            counters[name] = variable;
        }
        int Runs(string name) => TriggerModel.Instance.GetVariableValue(counters[name]);
        Count("StartBattle", Fn("GenericEntityStartBattle"));
        Count("MovesStart", Fn("GenericEntityMovesStart"));
        Count("MovesEnd", Fn("GenericEntityMovesEnd"));
        // A hit and a miss share one counter, so Landed counts every landing of any kind.
        Count("Landed", Fn("GenericEntityMovesHit"), Fn("GenericEntityMovesMiss"));
        Count("Fall", Fn("GenericEntityFall"));
        var specificStart = new List<CustomFunction>();
        var specificEnd = new List<CustomFunction>();
        foreach (var skillID in new[] { "changquan", "jichuwugong" })
        {
            foreach (var movesID in MartialSkillModel.Instance.GetSkillInfoByID(skillID).GetAllMovesInfoMap().Keys)
            {
                // A specific event names a move as "skillID/movesID", so every move of both skills
                // gets its own event.
                specificStart.Add(Fn("GenericEntitySpecificMovesStart", skillID + "/" + movesID));
                specificEnd.Add(Fn("GenericEntitySpecificMovesEnd", skillID + "/" + movesID));
            }
        }
        Count("SpecificStart", specificStart.ToArray());
        Count("SpecificEnd", specificEnd.ToArray());

        var enemy = CharacterModel.Instance.AddChrFromInfo("farmer");
        MapModel.Instance.mPlayerEnemyList.Add(new CharacterEntity { TargetID = enemy.ID });
        UIManager.Instance.OpenUnique(PanelEnum.MapEnemyMessage, BattleType.Kill).Container["BattleBtn"].Button.OnPointerClick(null);
        // StartBattle has already run twice right after BattleBtn, before any frame is advanced.
        Assert.Equal(2, Runs("StartBattle"));
        UIManager.Instance.GetUniquePanel(PanelEnum.Battle).Container["AutoToggle"].Toggle.isOn = true;
        // The frame cap of 20000 stops the loop if the battle never ends, and the assert after it
        // then fails.
        for (int i = 0; i < 20000 && !BattleManager.Instance.IsOver; i++)
        {
            Frames(1);
        }
        Assert.True(BattleManager.Instance.IsOver);

        // Every move that starts lands (a hit or a miss; a combo or a counter lands again) and ends;
        // each is one of the skills' moves, matched by its martial and move IDs.
        Assert.True(Runs("MovesStart") > 0);
        Assert.True(Runs("Landed") >= Runs("MovesStart"));
        Assert.Equal(Runs("MovesStart"), Runs("MovesEnd"));
        Assert.Equal(Runs("MovesStart"), Runs("SpecificStart"));
        Assert.Equal(Runs("MovesEnd"), Runs("SpecificEnd"));
        // The fight ends with exactly one fall.
        Assert.Equal(1, Runs("Fall"));
    }
}
