/*
 * Exercises the battle system through BattleManager and the battle panels. EnterBattle starts a
 * fresh save, makes a farmer the one enemy and enters the battle with the hero. Some tests then
 * run frames until the manager reports IsOver; others drive single steps directly:
 * AutoBattleCommand, a move's Perform, RecieveDamage and CheckOver. Player turns go through the
 * Battle panel's command list: Commands waits for the list to fill, and Pick clicks a row by its
 * name and waits for the fighter's action to clear. Outcomes are read from BM.Result, the entity
 * lists and the BattleOver panel, and several tests fix Random's seed or raise AtkSpeed so the
 * checked runs repeat.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    private static UIManager UI => UIManager.Instance;
    private static BattleManager BM => BattleManager.Instance;

    /// <summary>
    /// A new save with one of ours (the hero) against one enemy (a farmer), in battle.
    /// </summary>
    private static (Character my, Character enemy) EnterBattle(BattleType type = BattleType.Kill)
    {
        var my = NewGame();
        var enemy = CharacterModel.Instance.AddChrFromInfo("farmer");
        // The farmer is wrapped in a CharacterEntity so SetEnemyMapEntities can take him as the
        // enemy side, and EnterBattle then gets the list of our character IDs.
        BM.SetEnemyMapEntities(new List<MapEntityData> { new CharacterEntity { TargetID = enemy.ID } });
        BM.EnterBattle(type, new List<int> { my.ID });
        return (my, enemy);
    }

    /// <summary>
    /// The rows of the command screen once the player's fighter waits on it.
    /// </summary>
    private static List<string> Commands()
    {
        var panel = UI.GetUniquePanel(PanelEnum.Battle);
        var list = panel.Container["MovesList"].ItemList;
        // The list fills only while the player's fighter waits for a command. Up to 600 frames are
        // run, and if it never fills an empty list is returned rather than a failure raised here.
        for (int i = 0; i < 600 && list.Count == 0; i++)
        {
            Frames(1);
        }
        var names = new List<string>();
        for (int i = 0; i < list.Count; i++)
        {
            // Names are collected in row order, so an index into the result is also the row's
            // index in MovesList.
            names.Add(panel.Container[list.GetItem(i)]["Name"].TextMeshProUGUI.text);
        }
        return names;
    }

    /// <summary>
    /// Picks the command of that name and plays the fighter's turn to its end.
    /// </summary>
    private static void Pick(Character my, string name)
    {
        var panel = UI.GetUniquePanel(PanelEnum.Battle);
        // The row index comes from Commands(), which also waits for the list to fill before the
        // click.
        panel.Container[panel.Container["MovesList"].ItemList.GetItem(Commands().IndexOf(name))].Button.OnPointerClick(null);
        var mine = BM.GetEntityByChrID(my.ID);
        // The turn counts as over once the fighter's CurrentAction is null again, or after 600
        // frames.
        for (int i = 0; i < 600 && mine.CurrentAction != null; i++)
        {
            Frames(1);
        }
    }

    [Fact]
    public void TheEnemyMessagesBattleRunsOnFramesToItsEndAndPanelBattleOverPaysExperience()
    {
        // A new game on the map: the hero is out, a farmer attacks him.
        var my = NewGame();
        var enemy = CharacterModel.Instance.AddChrFromInfo("farmer");
        // The farmer goes on the player's enemy list, from which BattleBtn builds the battle: two
        // entities, ours and his.
        MapModel.Instance.mPlayerEnemyList.Add(new CharacterEntity { TargetID = enemy.ID });
        var message = UI.OpenUnique(PanelEnum.MapEnemyMessage, BattleType.Kill);
        // Raising our AtkSpeed to 3000 is what lets the checks below expect ours to fill its gauge
        // first and act more often.
        my.SetStatRawValue(CharacterPropertyType.AtkSpeed, 3000);
        var actors = new List<int>();
        // Battle.Action fires with an entity ID and a start flag; only starts are kept, giving the
        // order of turns.
        EventDispatcher.AddListener<int, bool>("Battle.Action", (id, start) => { if (start) actors.Add(id); });
        message.Container["BattleBtn"].Button.OnPointerClick(null);
        Assert.Equal(2, BM.GetAllEntitiesMap().Count);
        Assert.True(BM.gameObject.activeInHierarchy);
        // The player leaves the fighting to the fighters: the command screen's auto toggle.
        UI.GetUniquePanel(PanelEnum.Battle).Container["AutoToggle"].Toggle.isOn = true;

        // Up to 20000 frames are allowed, and the loop stops as soon as IsOver is set.
        for (int i = 0; i < 20000 && !BM.IsOver; i++)
        {
            Frames(1);
        }
        Assert.True(BM.IsOver);
        // Gauges fill by speed: ours (150 a second) acts first and more often than the farmer (50).
        Assert.Equal(BM.GetEntityByChrID(my.ID).ID, actors[0]);
        // Ours must hold more than half of all turns, count × 2 > total: 7 of 12 passes and 6 of
        // 12 fails.
        Assert.True(actors.FindAll(id => id == actors[0]).Count * 2 > actors.Count);
        var loser = BM.Result == BattleResult.PlayerWin ? enemy : my;
        // Whichever side lost, its character is left at 1 HP and its entity is in DieEntityList.
        Assert.Equal(1, loser.GetCurrentValue(CharacterPropertyType.HP));
        Assert.Contains(BM.GetEntityByChrID(loser.ID), BM.DieEntityList);

        var panel = (PanelBattleOver)UI.GetUniquePanel(PanelEnum.BattleOver);
        Assert.True(panel.isOpen);
        Assert.True(my.GetCurrentValue(CharacterPropertyType.Experience) > 0);
        Assert.True(enemy.GetCurrentValue(CharacterPropertyType.Experience) > 0);
        // Both sides gain experience from this Kill battle, and the result panel lists one
        // message.
        Assert.Equal(1, panel.Container["MsgList"].ItemList.Count);
        panel.Container["CloseBtn"].Button.OnPointerClick(null);
        Assert.False(panel.isOpen);
        // Closing the result panel closes it, deactivates the manager and empties the entity map.
        Assert.False(BM.gameObject.activeSelf);
        Assert.Empty(BM.GetAllEntitiesMap());
    }

    [Fact]
    public void MovesAreDodgedParriedOrHitByTheStatsAndOnlyHitsDoDamage()
    {
        var (my, enemy) = EnterBattle();
        var attacker = BM.GetEntityByChrID(my.ID);
        var target = BM.GetEntityByChrID(enemy.ID);
        // Seed 7 fixes the rolls so the counts repeat from run to run; they are still checked as
        // ranges.
        Random.InitState(7);
        // Count runs 100 attacks. For each, AutoBattleCommand picks the attacker's action and its
        // move is performed on the target, and the asked-for result flag is tallied. The data is
        // then reset and the action cleared so the next round starts clean, and every dodge or
        // parry must leave PhysicalDamage at 0.
        int Count(BattleActionResult result)
        {
            int n = 0;
            for (int i = 0; i < 100; i++)
            {
                BM.AutoBattleCommand(attacker);
                var data = attacker.CurrentAction.AtkMovesInfo.Perform(attacker, target);
                n += data.Result.CheckFlag(result) ? 1 : 0;
                if (data.Result.CheckFlag(BattleActionResult.Dodge) || data.Result.CheckFlag(BattleActionResult.Parry))
                {
                    Assert.Equal(0, data.PhysicalDamage);
                }
                data.Reset();
                // Clearing the action with null also hands it back to the pool, as the end of this
                // test checks.
                attacker.SetCurrentAction(null, false);
            }
            return n;
        }
        // A nimble target dodges nine times in ten (the hit chance never falls under 10%).
        enemy.SetStatRawValue(CharacterPropertyType.DodgeChance, 9999);
        Assert.InRange(Count(BattleActionResult.Dodge), 80, 99);
        // An accurate attacker is never dodged; a strong parry then stops nine blows in ten.
        enemy.SetStatRawValue(CharacterPropertyType.DodgeChance, 0);
        my.SetStatRawValue(CharacterPropertyType.HitChance, 9999);
        enemy.SetStatRawValue(CharacterPropertyType.ParryChance, 9999);
        // With HitChance 9999 not one of the 100 attacks is dodged, an exact count, while the
        // parries are checked as a range.
        Assert.Equal(0, Count(BattleActionResult.Dodge));
        Assert.InRange(Count(BattleActionResult.Parry), 80, 99);
        // Against no guard a skilled attacker breaks through every time.
        enemy.SetStatRawValue(CharacterPropertyType.ParryChance, 0);
        my.SetStatRawValue(CharacterPropertyType.PoZhao, 9999);
        // PoZhao 9999 against ParryChance 0 breaks through on all 100 attacks.
        Assert.Equal(100, Count(BattleActionResult.PoZhao));

        // An action that is done with goes back to the pool.
        var action = BM.GetBattleAction();
        attacker.SetCurrentAction(action, false);
        attacker.SetCurrentAction(null, false);
        // GetBattleAction hands out a pooled action; setting it and clearing it returns it, so the
        // next call gives the very same object.
        Assert.Same(action, BM.GetBattleAction());
    }

    [Fact]
    public void DamageDefeatsAtZeroHPOrAtHalfInACompetitionAndEndsTheBattle()
    {
        var (my, enemy) = EnterBattle(BattleType.Compete);
        var target = BM.GetEntityByChrID(enemy.ID);
        int max = enemy.GetMaxValue(CharacterPropertyType.HP);
        // In a Compete battle the defeat point is half the max HP: with max 100, 49 damage leaves
        // the farmer standing with SP above 0, and one more point defeats him.
        target.RecieveDamage(max / 2 - 1, BattleDamageType.WaiGong);
        Assert.True(target.IsAlive);
        Assert.True(target.SP > 0);
        target.RecieveDamage(1, BattleDamageType.WaiGong);
        Assert.False(target.IsAlive);
        Assert.Single(BM.DieEntityList);
        // CheckOver both reports the end and sets Result to PlayerWin.
        Assert.True(BM.CheckOver());
        Assert.Equal(BattleResult.PlayerWin, BM.Result);

        (my, enemy) = EnterBattle();
        var mine = BM.GetEntityByChrID(my.ID);
        // In a Kill battle, max minus 1 damage leaves 1 HP and the battle goes on; the next 10
        // exceed what is left.
        mine.RecieveDamage(my.GetMaxValue(CharacterPropertyType.HP) - 1, BattleDamageType.NeiGong);
        Assert.True(mine.IsAlive);
        Assert.False(BM.CheckOver());
        mine.RecieveDamage(10, BattleDamageType.NeiGong);
        // A defeated fighter keeps 1 HP.
        Assert.Equal(1, my.GetCurrentValue(CharacterPropertyType.HP));
        Assert.True(BM.CheckOver());
        Assert.Equal(BattleResult.PlayerLose, BM.Result);
    }

    [Fact]
    public void ADodgeSkillsCounterAttackStrikesBackBeforeTheTurnGoesOn()
    {
        var (my, enemy) = EnterBattle();
        UI.GetUniquePanel(PanelEnum.Battle).Container["AutoToggle"].Toggle.isOn = true;
        Random.InitState(3);
        my.SetStatRawValue(CharacterPropertyType.AtkSpeed, 3000);
        // The farmer wears the basic skill as his dodge skill: a dodge answers with a counter.
        enemy.MartialSkillMap["jichuwugong"] = new MartialSkillData { ID = "jichuwugong", Level = 1 };
        enemy.EquipMartialSkillMap[(int)MartialSkillType.Dodge] = "jichuwugong";
        enemy.SetStatRawValue(CharacterPropertyType.DodgeChance, 9999);
        var mineView = BM.GetEntityViewByID(BM.GetEntityByChrID(my.ID).ID);
        var enemyEntity = BM.GetEntityByChrID(enemy.ID);
        int i = 0;
        // Frames run until our view enters the be-counter-attack state. i is shared with the next
        // wait, so the two loops together run at most 600 frames.
        while (!mineView.IsCurrentState<BattleEntityStateBeCounterAttack>() && i++ < 300)
        {
            Frames(1);
        }
        Assert.True(mineView.IsCurrentState<BattleEntityStateBeCounterAttack>());
        Frames(1);
        // One more frame lets the farmer's counter action be set.
        Assert.Equal(BattleActionType.CounterAttack, enemyEntity.CurrentAction.ActionType);
        // CounterEntity stays set while the counter runs; once it clears, our entity's
        // BeCounterAttack flag must be off again.
        while (BM.CounterEntity != null && i++ < 600)
        {
            Frames(1);
        }
        Assert.False(BM.GetEntityByChrID(my.ID).BeCounterAttack);
        // The battle must still reach its end after the counter.
        for (i = 0; i < 20000 && !BM.IsOver; i++)
        {
            Frames(1);
        }
        Assert.True(BM.IsOver);
    }

    [Fact]
    public void ThePlayersFighterWaitsForHisCommandAndThePickedMoveIsPerformedWithItsSPPaid()
    {
        NewGame();
        // A bare-handed fighter who knows the long fist.
        var my = CharacterModel.Instance.AddChrFromInfo("farmer");
        my.MartialSkillMap["changquan"] = new MartialSkillData { ID = "changquan", Level = 1 };
        my.EquipMartialSkill((int)MartialSkillType.Fist, "changquan");
        my.SetStatRawValue(CharacterPropertyType.AtkSpeed, 3000);
        var enemy = CharacterModel.Instance.AddChrFromInfo("farmer");
        BM.SetEnemyMapEntities(new List<MapEntityData> { new CharacterEntity { TargetID = enemy.ID } });
        BM.EnterBattle(BattleType.Kill, new List<int> { my.ID });
        var mine = BM.GetEntityByChrID(my.ID);
        // 40 SP covers the 30-SP special move, and paying it leaves 40 − 30 = 10 as checked below.
        mine.SP = 40;
        var records = new List<string>();
        // Each battle record string is kept, so the performed move can be found by its name.
        EventDispatcher.AddListener<string>("Battle.AddRecord", records.Add);

        // Auto battle is off: his turn comes and waits on the command screen.
        var panel = UI.GetUniquePanel(PanelEnum.Battle);
        Assert.False(panel.Container["AutoToggle"].Toggle.isOn);
        var list = panel.Container["MovesList"].ItemList;
        for (int i = 0; i < 600 && list.Count == 0; i++)
        {
            Frames(1);
        }
        // Thirty frames after the list fills, CurrentAction is still null: with auto battle off,
        // the fighter waits for a click.
        Frames(30);
        Assert.Null(mine.CurrentAction);
        // The special move he can pay for, then the normal attack of his fist, then the six common actions.
        Assert.Equal(8, list.Count);
        var move = panel.Container[list.GetItem(0)];
        Assert.Equal("黑虎掏心", move["Name"].TextMeshProUGUI.text);
        Assert.Equal("30", move["SPCost"].TextMeshProUGUI.text);
        Assert.Equal("长拳", panel.Container[list.GetItem(1)]["Name"].TextMeshProUGUI.text);

        move.Button.OnPointerClick(null);
        Assert.Equal(0, list.Count);
        Frames(1);
        // The click empties the list at once, and one frame later the cost is paid and the action
        // is a Martial one.
        Assert.Equal(10, mine.SP);
        Assert.Equal(BattleActionType.Martial, mine.CurrentAction.ActionType);
        // Up to 600 frames are run until a record names the move, proof that it was performed.
        for (int i = 0; i < 600 && !records.Exists(r => r.Contains("黑虎掏心")); i++)
        {
            Frames(1);
        }
        Assert.Contains(records, r => r.Contains("黑虎掏心"));
    }

    [Fact]
    public void BeatingTheChallengerRaisesThePrestigeAndLosingToHimLowersIt()
    {
        var hero = NewGame();
        var school = SchoolModel.Instance;

        // The challenger is attacked, the battle won or lost; closing its result settles the challenge.
        void FightTheChallenger(bool win)
        {
            ChallengeModel.Instance.CreateChallenger();
            string id = ChallengeModel.Instance.GetChallengerID();
            MapModel.Instance.InteractingEntity = MapEntityModel.Instance.GetEntityData(id);
            // Making the challenger the interacting entity and running the Hit interaction opens
            // the enemy message panel, whose BattleBtn starts the battle.
            MapInteractionModel.Instance.GeneralInteraction((int)GeneralInteractionType.Hit);
            UI.GetUniquePanel(PanelEnum.MapEnemyMessage).Container["BattleBtn"].Button.OnPointerClick(null);
            var loser = win ? BM.GetEntityByChrID(MapEntityModel.Instance.GetEntityData(id).TargetID) : BM.GetEntityByChrID(hero.ID);
            // Damage equal to the loser's full max HP defeats it at once, so CheckOver ends the
            // battle with no frames run.
            loser.RecieveDamage(loser.mChr.GetMaxValue(CharacterPropertyType.HP), BattleDamageType.WaiGong);
            Assert.True(BM.CheckOver());
            // Closing the result panel settles the challenge: the challenger's entity and ID are
            // cleared.
            UI.GetUniquePanel(PanelEnum.BattleOver).Container["CloseBtn"].Button.OnPointerClick(null);
            Assert.Null(MapEntityModel.Instance.GetEntityData(id));
            Assert.Equal("", ChallengeModel.Instance.GetChallengerID());
        }
        FightTheChallenger(true);
        Assert.Equal(20, school.GetPrestige());
        FightTheChallenger(false);
        // From a fresh save a win reads 20 prestige and the following loss 10, the same figures as
        // WinChallenge and LoseChallenge give directly.
        Assert.Equal(10, school.GetPrestige());
    }

    [Fact]
    public void AnActiveMoveThatBreaksThroughDealsTheDamageOfItsFormula()
    {
        var (my, enemy) = EnterBattle();
        enemy.ChangeMartialSkillLevel("changquan", 1);
        enemy.EquipMartialSkill((int)MartialSkillType.Fist, "changquan");
        enemy.SetStatRawValue(CharacterPropertyType.HitChance, 9999);
        // The farmer learns changquan and fights with it; HitChance and PoZhao at 9999 make the
        // move land and break through.
        enemy.SetStatRawValue(CharacterPropertyType.PoZhao, 9999);
        var attacker = BM.GetEntityByChrID(enemy.ID);
        BM.AutoBattleCommand(attacker);
        // AutoBattleCommand is expected to pick the equipped fist skill.
        Assert.Equal("changquan", attacker.CurrentAction.AtkMartialInfo.ID);
        var move = MartialSkillModel.Instance.GetMoves("changquan", 2);
        Assert.NotNull(move.PerformInfo);
        // The move fetched with GetMoves("changquan", 2) is performed straight on our entity, not
        // through the attacker's queued action.
        var data = move.Perform(attacker, BM.GetEntityByChrID(my.ID));
        Assert.True(data.Result.CheckFlag(BattleActionResult.PoZhao));
        // The formula's twice the attack, raised by the inner force's factor.
        Assert.InRange(data.PhysicalDamage, 2 * enemy.GetCurrentValue(CharacterPropertyType.Atk), 3 * enemy.GetCurrentValue(CharacterPropertyType.Atk));
    }

    [Fact]
    public void SurrenderingToTheChallengerHaltsHisFightWithNoExperienceAndAnEscapeEndsABattle()
    {
        var hero = NewGame();
        hero.SetStatRawValue(CharacterPropertyType.AtkSpeed, 3000);
        int prestige = SchoolModel.Instance.GetPrestige();
        ChallengeModel.Instance.CreateChallenger();
        string id = ChallengeModel.Instance.GetChallengerID();
        MapModel.Instance.InteractingEntity = MapEntityModel.Instance.GetEntityData(id);
        MapInteractionModel.Instance.GeneralInteraction((int)GeneralInteractionType.Hit);
        UI.GetUniquePanel(PanelEnum.MapEnemyMessage).Container["BattleBtn"].Button.OnPointerClick(null);
        // The moves, then the common actions.
        Assert.Equal(new[] { "调息", "休息", "换兵器", "换武功", "认输", "逃跑" }, Commands().GetRange(Commands().Count - 6, 6));

        Pick(hero, "认输");
        Assert.Equal(BattleResult.PlayerSurrender, BM.Result);
        var over = UI.GetUniquePanel(PanelEnum.BattleOver);
        Assert.True(over.Container["SurrenderRoot"].gameObject.activeSelf);
        Assert.False(over.Container["LoseRoot"].gameObject.activeSelf);
        // Surrender sets PlayerSurrender, shows SurrenderRoot rather than LoseRoot, and gives the
        // hero no experience.
        Assert.Equal(0, hero.GetCurrentValue(CharacterPropertyType.Experience));
        over.Container["CloseBtn"].Button.OnPointerClick(null);
        Frames(1);
        // The challenger's fight is halted: he is gone, and the prestige stays.
        Assert.Null(MapEntityModel.Instance.GetEntityData(id));
        Assert.Equal("", ChallengeModel.Instance.GetChallengerID());
        // The prestige saved before the fight is unchanged, so a surrender neither raises nor
        // lowers it.
        Assert.Equal(prestige, SchoolModel.Instance.GetPrestige());

        var enemy = CharacterModel.Instance.AddChrFromInfo("farmer");
        BM.SetEnemyMapEntities(new List<MapEntityData> { new CharacterEntity { TargetID = enemy.ID } });
        // A second battle on the same save against a new farmer; over still refers to the unique
        // BattleOver panel, which this battle uses again.
        BM.EnterBattle(BattleType.Kill, new List<int> { hero.ID });
        Pick(hero, "逃跑");
        Assert.Equal(BattleResult.PlayerEscape, BM.Result);
        Assert.True(over.Container["EscapeRoot"].gameObject.activeSelf);
        // Escaping ends it as PlayerEscape, shows EscapeRoot, and gives the farmer no experience.
        Assert.Equal(0, enemy.GetCurrentValue(CharacterPropertyType.Experience));
    }

    [Fact]
    public void AWeaponChangeTakesTheCarriedWeaponInHandAndCoolsDownAndRecoverRestoresInnerForce()
    {
        var (my, _) = EnterBattle();
        my.SetStatRawValue(CharacterPropertyType.AtkSpeed, 3000);
        var held = my.GetWeapon();
        ItemModel.Instance.CreateItemInBackpack("iron_sword", 1);
        var backpack = ItemModel.Instance.mUserData.BackpackDict[(int)ItemType.Equipment];
        // The held weapon is kept, and the new sword's item ID is found in the equipment list of
        // BackpackDict.
        int carried = backpack.Find(id => ItemModel.Instance.GetItemDataByID(id).InfoID == "iron_sword");

        Pick(my, "换兵器");
        // Picking 换兵器 swaps them: the sword is in hand, and the old weapon goes into the backpack
        // list in its place.
        Assert.Equal(carried, my.GetWeapon().ID);
        Assert.Contains(held.ID, backpack);
        Assert.DoesNotContain(carried, backpack);

        // Its cooldown keeps it off the next turn's list.
        Assert.DoesNotContain("换兵器", Commands());
        my.SetStatRawValue(CharacterPropertyType.MP, 10);
        Pick(my, "调息");
        // With MP set to 10, taking 调息 leaves it at 20, a gain of 10 in this turn.
        Assert.Equal(20, my.GetCurrentValue(CharacterPropertyType.MP));
    }
}
