/*
 * Tests for two table mini-games and for stealth mode. The drinking game (DrunkGameMap) and the
 * turn-based Meridian game are driven by simulated keys and mouse positions, with frames advanced
 * between inputs. To force a state without playing to it, some tests write public fields directly:
 * spawn timers, bar values and object positions. After a game ends, its map compares equal to
 * null, while fields such as ui can still be read.
 */
using MeridianGame;
using UnityEngine;
using Xunit;

public class TableGameTests : GameTest
{
    /// <summary>
    /// Holds the key for one frame so the game sees a single press, then waits the given frames for
    /// the game to finish reacting.
    /// </summary>
    private static void Press(KeyCode key, int frames)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(frames);
    }

    [Fact]
    public void DrinkingGameMovesDrinksAndIsWonWhenTheRivalBarEmpties()
    {
        StartGame();
        TableGameManager.OpenDrunkGame();
        Frames(2);
        var map = DrunkGameMap.Instance;
        Assert.True(map.ui.isOpen);
        Assert.Equal(DrunkGameStatus.Running, map.status);

        float x = map.player.trans.position.x;
        Input.SetKey(KeyCode.D, true);
        Frames(10);
        Input.SetKey(KeyCode.D, false);
        // Holding D for ten frames moves the player right.
        Assert.True(map.player.trans.position.x > x);
        // The bar has drained below its maximum during those frames.
        Assert.True(map.curDrunkBar < map.MaxDrunkBar);

        // A drink that appears on the player refills the bar.
        map.pointCountDown = 0;
        Frames(1);
        // The new drink is moved onto the player, so it is picked up on the following frame.
        map.pointList[0].transform.position = map.player.trans.position;
        float bar = map.curDrunkBar;
        Frames(1);
        Assert.Empty(map.pointList);
        Assert.True(map.curDrunkBar > bar);

        // A rival bar this close to empty runs out within the next two frames, which ends the game
        // as a win.
        map.enemy.curBar = 0.001f;
        Frames(2);
        Assert.True(map == null);
        Assert.False(map.ui.isOpen);
    }

    [Fact]
    public void DrinkingGameIsLostWhenTheOwnBarEmpties()
    {
        StartGame();
        TableGameManager.OpenDrunkGame();
        Frames(2);
        var map = DrunkGameMap.Instance;
        // The player's own bar runs out within two frames, so the game stops as a loss.
        map.curDrunkBar = 0.001f;
        Frames(2);
        Assert.True(map.curDrunkBar <= 0);
        Assert.Equal(DrunkGameStatus.NotRunning, map.status);
        Assert.True(map == null);
    }

    [Fact]
    public void DrinkingGoalAppearsAfterItsRoutesAndCountsADrink()
    {
        StartGame();
        TableGameManager.OpenDrunkGame();
        Frames(2);
        var map = DrunkGameMap.Instance;
        // Setting the count to CreateRouteCount marks every route as made; the last route is moved
        // to the origin before the frame in which the goal appears.
        map.createCount = map.CreateRouteCount;
        map.routeList[map.routeList.Count - 1].transform.position = Vector3.zero;
        Frames(1);
        Assert.NotNull(map.curTarget);
        map.curTarget.transform.position = map.player.trans.position;
        Frames(1);
        // Reaching the goal scores one drink and clears the current goal.
        Assert.Equal(1, map.score);
        Assert.Null(map.curTarget);
    }

    [Fact]
    public void DrinkingGoalComesBeforeTheRivalsBarRunsOut()
    {
        StartGame();
        TableGameManager.OpenDrunkGame();
        Frames(2);
        var map = DrunkGameMap.Instance;
        // The player's own bar is kept full: only the goal's time against the rival's bar is at stake.
        for (int i = 0; i < 3000 && map.curTarget == null && map.status == DrunkGameStatus.Running; i++)
        {
            map.curDrunkBar = map.MaxDrunkBar;
            Frames(1);
        }
        Assert.NotNull(map.curTarget);
        // The goal came while the rival's bar was still above zero.
        Assert.True(map.enemy.curBar > 0);
    }

    [Fact]
    public void MeridianTurnsRotateAHandlerAndAWaveDamagesTheOtherCore()
    {
        StartGame();
        TableGameManager.OpenMeridianGame();
        Frames(2);
        var map = MeridianMap.Instance;
        // The game status is static, so it is read from the type rather than the instance.
        Assert.Equal(GameStatus.WaitForOperation, MeridianMap.status);
        Assert.Equal(Player.Home, map.CurPlayer);

        // Home clicks its handler on the left: it turns a quarter and the turn passes.
        Input.SetMousePosition(new Vector3(0, 1, 0));
        Press(KeyCode.Mouse0, 30);
        Assert.Equal(NodeAngle.CW_90, map.GetNodeAt(0, 1).angle);
        Assert.Equal(Player.Away, map.CurPlayer);

        // The arrow keys play the away side's turn here, then the home side's.
        Press(KeyCode.LeftArrow, 30);
        Assert.Equal(Player.Home, map.CurPlayer);
        Press(KeyCode.UpArrow, 30);
        // The home side's wave enters the node at (1, 1) from below, and the away core keeps its 1
        // HP for now.
        Assert.NotNull(map.GetNodeAt(1, 1).waveFromDOWN);
        Assert.Equal(1, map.HP_Away);

        // The wave crosses into the away core, which has 1 HP: the home side wins.
        Press(KeyCode.LeftArrow, 30);
        Assert.Equal(0, map.HP_Away);
        Assert.Equal(1, map.HP_Home);
        // After the win the status returns to NotStart and the node grid is released.
        Assert.Equal(GameStatus.NotStart, MeridianMap.status);
        Assert.Null(map.nodes);
        // The away side's waves that ran into empty tiles are gone with the rest.
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("MeridianWave"));
        // The game's end closes its HUD, so a rematch shows one.
        Assert.False(map.ui.isOpen);
        TableGameManager.OpenMeridianGame();
        // Reopening leaves exactly one MeridianUI in the scene.
        Assert.Single(Object.FindObjectsOfType<MeridianUI>());
    }
}

public class StealthGameTests : GameTest
{
    /// <summary>
    /// Shortcut to the stealth model singleton.
    /// </summary>
    private static StealthGameModel Stealth => StealthGameModel.Instance;

    [Fact]
    public void SneakingStartsOnlyAtItsEntryStopsTheClockAndBackReturnsThere()
    {
        var chr = NewGame();
        // Sneaking is allowed at region "1", "0" but not at "0", "0".
        Assert.False(Stealth.CanSneak("0", "0"));
        Assert.True(Stealth.CanSneak("1", "0"));

        int timeStop = TimeModel.Instance.TimeStop;
        Stealth.StartGame("1", "0", chr.ID);
        // Starting a sneak adds one to the time-stop counter, which stops the clock.
        Assert.Equal(timeStop + 1, TimeModel.Instance.TimeStop);
        // This entry's level allows at most two enemies.
        Assert.Equal(2, Stealth.CurrentConfig.LevelInfo.MaxEnemyCount);

        Stealth.Back();
        // Back puts the player on the map again at the entry the sneak started from.
        Assert.True(MapModel.Instance.IsPlayerPosition("1", "0"));
    }

    [Fact]
    public void RewardsAppearInTheInnerAreaEachWithItsOwnAmount()
    {
        NewGame();
        var region = MapModel.Instance.GetRegionInfo("1", "10");
        // Each quarter the last batch goes and a new one comes; one or two swords, one to an entity.
        for (int quarter = 0; quarter < 8; quarter++)
        {
            // Each broadcast of this event counts as one quarter passing and makes a new reward
            // batch.
            EventDispatcher.Broadcast("Time.OnQuarterChanged");
            var rewards = Stealth.mUserData.StealthGameDataDict["Manor"].CurrentRewardList;
            Assert.Contains(rewards, r => r.ItemInfoID == "coal" && r.Repeatable);
            var swords = rewards.FindAll(r => r.ItemInfoID == "iron_sword");
            Assert.InRange(swords.Count, 1, 2);
            foreach (var reward in rewards)
            {
                // Every reward sits on an entity of the region's entity list.
                Assert.Contains(reward.EntityID, region.EntityIDList);
            }
            foreach (var sword in swords)
            {
                // Each sword entity starts with a count of one.
                Assert.Equal(1, ((ItemEntity)MapEntityModel.Instance.GetEntityData(sword.EntityID)).InitialCount);
            }
        }
    }

    [Fact]
    public void ADodgeSkillOf450DashesFartherAndSooner()
    {
        var chr = NewGame();
        // The basic dodge skill is raised to level 450 before the sneak reads its dash settings.
        chr.ChangeMartialSkillLevel(MartialSkillModel.Instance.GetBasicMartialSkillID((int)MartialSkillType.Dodge), 450);
        Stealth.StartGame("1", "0", chr.ID);
        Assert.Equal(3, Stealth.CurrentConfig.DashRange);
        Assert.Equal(3, Stealth.CurrentConfig.DashCooldown);
    }
}
