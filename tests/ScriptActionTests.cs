/*
 * Runs the boatman's Tribute trigger from his entity screen in a new game and checks each scripted
 * effect: money, prestige, rice in the backpack and on the map, the map message, and his following
 * the player.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The scripted actions, run by the shipped triggers as the game runs them.
/// </summary>
public class ScriptActionTests : GameTest
{
    [Fact]
    public void TributeTriggerPaysTheBoatmanWhoGivesRiceAndFollows()
    {
        NewGame();
        var messages = new List<string>();
        EventDispatcher.AddListener<string, string>("Map.AddMessage", (color, text) => messages.Add(text));
        var items = ItemModel.Instance;
        // Money is set to 30; the tribute leaves 20, so it costs 10, and prestige rises by 5.
        items.AddMoney(30 - items.GetMoney());
        int prestige = SchoolModel.Instance.GetPrestige();
        var map = MapModel.Instance;
        map.MoveTo("0", "2", true);
        // Rice entities in the region are counted first so the trigger's drop can be checked as
        // exactly one more.
        int riceOnMap = map.GetRegionInfo("0", "2").EntityIDList.FindAll(id => MapEntityModel.Instance.GetEntityData(id).InfoID == "rice").Count;

        // The boatman's special interaction, clicked on his screen, runs the Tribute trigger.
        var boatman = MapEntityModel.Instance.GetEntityData("Boatman_0");
        map.InteractingEntity = boatman;
        var panel = UIManager.Instance.OpenUnique(PanelEnum.EntityDetail);
        var special = panel.Container[panel.Container["SpecialInteractionList"].ItemList.GetItem(0)];
        Assert.Equal("过路钱", special["Name"].TextMeshProUGUI.text);
        special.Button.OnPointerClick(null);

        Assert.Equal(20, items.GetMoney());
        Assert.Equal(prestige + 5, SchoolModel.Instance.GetPrestige());
        int rice = 0;
        // Sums every backpack entry under rice's item type, which must come to 2.
        foreach (int id in items.mUserData.BackpackDict[items.GetItemInfoByID("rice").Type])
            rice += items.GetItemDataByID(id).Amount;
        Assert.Equal(2, rice);
        Assert.Contains(boatman.GetName() + "收下了过路钱，愿意为你撑船。", messages);
        Assert.Contains("Boatman_0", MapEntityModel.Instance.GetFollowerList());
        Assert.Equal(riceOnMap + 1, map.GetRegionInfo("0", "2").EntityIDList.FindAll(id => MapEntityModel.Instance.GetEntityData(id).InfoID == "rice").Count);

        // Following, he goes where the player goes.
        map.MoveTo("0", "0", true);
        // His RegionID follows the player's move.
        Assert.Equal("0", boatman.RegionID);
    }
}
