/*
 * Exercises the item model and the item panels through the ItemModel and UIManager singletons,
 * asserting on stack counts, backpack load, money and the rows the panels show. Each test begins
 * with StartNewSave, so it builds its own save instead of using another test's state. The panel
 * tests act as a player would: they set toggles, click with OnPointerClick(null) and fire
 * onEndEdit. Then they read both the widget text and the model's user data to check that the two
 * agree. Some tests keep a panel reference across a close and a reopen, relying on OpenUnique
 * reusing the cached panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ItemTests : GameTest
{
    /// <summary>
    /// Both properties read the singleton on each access rather than holding it in a field.
    /// </summary>
    private static ItemModel Items => ItemModel.Instance;
    private static UIManager UI => UIManager.Instance;

    private static void StartNewSave()
    {
        NewGame();
    }

    [Fact]
    public void ItemsStackMoveBetweenInventoryAndBackpackAndSurviveASave()
    {
        StartNewSave();
        // Later asserts read these lists again after the model's calls, so the test relies on them
        // being the model's own lists that those calls change.
        var inventory = Items.mUserData.InventoryDict[(int)ItemType.CookedFood];
        var backpack = Items.mUserData.BackpackDict[(int)ItemType.CookedFood];
        Items.CreateItemInInventory("rice", 25);
        // The 25 rice land as two stack IDs, so one stack cannot take the whole amount, while
        // GetInventoryItemAmount totals every stack.
        Assert.Equal(2, inventory.Count);
        Assert.Equal(25, Items.GetInventoryItemAmount("rice"));

        // Asking for 26 of 25 fails and leaves the amount alone; asking for 7 succeeds, leaving 25
        // - 7 = 18.
        Assert.False(Items.ConsumeInventoryItemByInfoID("rice", 26));
        Assert.Equal(25, Items.GetInventoryItemAmount("rice"));
        Assert.True(Items.ConsumeInventoryItemByInfoID("rice", 7));
        Assert.Equal(18, Items.GetInventoryItemAmount("rice"));

        // Worked trace: 10 of the 18 go from the first inventory stack, so the inventory keeps 18
        // - 10 = 8 and the backpack gets one stack of 10, which is also its whole load.
        var stack = Items.GetItemDataByID(inventory[0]);
        Items.MoveItem(stack, 10, inventory, backpack);
        Assert.Equal(8, Items.GetInventoryItemAmount("rice"));
        Assert.Equal(10, Items.GetItemDataByID(backpack[0]).Amount);
        Assert.Equal(10, Items.CurrentBackpackLoad);

        // Moving a whole stack back fills the stack there first.
        Items.MoveItem(Items.GetItemDataByID(backpack[0]), 10, backpack, inventory);
        Assert.Empty(backpack);
        Assert.Single(inventory);
        Assert.Equal(18, Items.GetItemDataByID(inventory[0]).Amount);

        // All 18 are spent after the save, so getting 18 back proves LoadUserData put the saved
        // data over the live change.
        EventDispatcher.Broadcast("SaveGame", 0);
        Items.ConsumeInventoryItemByInfoID("rice", 18);
        EventDispatcher.Broadcast("LoadUserData", 0);
        Assert.Equal(18, Items.GetInventoryItemAmount("rice"));
    }

    [Fact]
    public void MoneyIsAddedSpentAndKeptBetweenZeroAndTheCap()
    {
        StartNewSave();
        // 100 - 30 = 70; a "money" item adds to the money total (75) and creates no Other item;
        // -1000 would go below zero, so the total stops at 0.
        Items.AddMoney(100);
        Items.AddMoney(-30);
        Assert.Equal(70, Items.GetMoney());
        Items.CreateItemInInventory("money", 5);
        Assert.Equal(75, Items.GetMoney());
        Assert.Empty(Items.mUserData.InventoryDict[(int)ItemType.Other]);
        Items.AddMoney(-1000);
        Assert.Equal(0, Items.GetMoney());
        Assert.Equal("3文铜钱", Items.GetMoneyText(3));
    }

    [Fact]
    public void GeneratedEquipmentHasQualityAndDurabilityAndLosesValueWhenWorn()
    {
        StartNewSave();
        var list = new List<ItemData>();
        // Both trailing arguments are 2, which matches both the two items in the list and the
        // quality of 2 read back.
        Items.GenerateItemDataFromInfo("iron_sword", list, 2, 2);
        Assert.Equal(2, list.Count);
        var sword = list[0];
        Assert.Equal(2, sword.GetProperty(ItemProperty.Quality));
        Assert.Equal(140, sword.GetProperty(ItemProperty.MaxDurability));
        Assert.False(sword.CheckDamaged());
        // Durability 70 is half of the 140 maximum, which is enough for CheckDamaged; the worn
        // sword's practical value is then 25.
        sword.SetProperty(ItemProperty.Durability, 70);
        Assert.True(sword.CheckDamaged());
        Assert.Equal(25f, sword.GetPracticalValue());
        Assert.Equal("1把铁剑", Items.GetItemNameWithUnitByDataID(sword.ID, 1));
    }

    [Fact]
    public void BackpackFiltersByTypeDropsOnTheMapAndUsesOnACharacter()
    {
        StartNewSave();
        var chr = CharacterModel.Instance.GetLeader();
        // Hunger starts at 50, so the rise to 80 after one rice is what a single rice adds from
        // this start.
        chr.SetStatRawValue(CharacterPropertyType.Hunger, 50);
        Items.CreateItemInBackpack("rice", 5);
        Items.CreateItemInBackpack("iron_ore", 3);

        var panel = (PanelBackpack)UI.OpenUnique(PanelEnum.Backpack);
        var rows = panel.Container["ItemList"].ItemList;
        Assert.Equal(2, rows.Count);
        // Toggle item 0 is the all-types tab (clicked at the end), so a type's tab sits at its
        // ItemType value plus one; only the rice row passes the CookedFood filter.
        panel.Container[panel.Container["Toggles"].ItemList.GetItem(1 + (int)ItemType.CookedFood)].Toggle.isOn = true;
        Assert.Equal(1, rows.Count);
        Assert.Equal("5", rows.GetItem(0).Find("Amount").GetComponent<TMPro.TextMeshProUGUI>().text);

        // Use: pick the row, Use, pick the character.
        rows.GetItem(0).GetComponent<Button>().OnPointerClick(null);
        // Use does not consume at once: it opens the SelectCharacter panel, and the rice is spent
        // only after a character is ticked and OK is clicked.
        panel.Container["UseBtn"].Button.OnPointerClick(null);
        var select = UI.GetUniquePanel(PanelEnum.SelectCharacter);
        select.Container["ChrItemlist"].ItemList.GetItem(0).GetComponent<Toggle>().isOn = true;
        select.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.Equal(80, chr.GetCurrentValue(CharacterPropertyType.Hunger));
        Assert.Equal("4", rows.GetItem(0).Find("Amount").GetComponent<TMPro.TextMeshProUGUI>().text);

        // Drop: more than held is cut to what is held, and it lies on the map.
        int riceID = Items.mUserData.BackpackDict[(int)ItemType.CookedFood][0];
        rows.GetItem(0).GetComponent<Button>().OnPointerClick(null);
        panel.Container["DropBtn"].Button.OnPointerClick(null);
        var input = panel.Container["DropItemRoot"]["InputField"].InputField;
        // 9 is more than the 4 held; onEndEdit rewrites the field to 4 before OK reads it.
        input.text = "9";
        input.onEndEdit.Invoke(input.text);
        Assert.Equal("4", input.text);
        panel.Container["DropItemRoot"]["OKBtn"].Button.OnPointerClick(null);
        Assert.Equal(0, rows.Count);
        Assert.Empty(Items.mUserData.BackpackDict[(int)ItemType.CookedFood]);
        var map = MapModel.Instance.mUserData;
        // The map entity's TargetID is the same item ID, and GetItemDataByID still returns amount
        // 4, so dropping moves the stack onto the map rather than deleting it.
        Assert.Contains(MapModel.Instance.GetRegionInfo(map.LocationID, map.RegionID).EntityIDList, id => MapEntityModel.Instance.GetEntityData(id).TargetID == riceID);
        Assert.Equal(4, Items.GetItemDataByID(riceID).Amount);

        // The tabs are one group: a click on 全部 shows every type again.
        panel.Container[panel.Container["Toggles"].ItemList.GetItem(0)].Toggle.OnPointerClick(null);
        // Only iron_ore remains after the rice drop, so one row here, against 0 under the
        // CookedFood filter, shows that the filter is off again.
        Assert.Equal(1, rows.Count);
    }

    [Fact]
    public void SelectBackpackClampsTheAmountAndReportsItemOrMoney()
    {
        StartNewSave();
        Items.AddMoney(50);
        Items.CreateItemInBackpack("iron_ore", 3);
        (int id, int amount, bool money) result = (0, 0, false);
        // The callback receives (id, amount, money), and the lambda stores it in result so the
        // asserts can see what the panel reported.
        var panel = (PanelSelectBackpack)UI.OpenUnique(PanelEnum.SelectBackpack, (Action<int, int, bool>)((id, amount, money) => result = (id, amount, money)));
        var row = panel.mItemList.GetItem(0);
        // Picking a row fills the input with the whole stack, 3.
        row.GetComponent<Toggle>().isOn = true;
        Assert.Equal("3", panel.mInput.text);
        // 7 is clamped down to the 3 held and 0 is raised to 1, so the accepted range is 1 to the
        // amount held.
        panel.mInput.text = "7";
        panel.mInput.onEndEdit.Invoke(panel.mInput.text);
        Assert.Equal("3", panel.mInput.text);
        panel.mInput.text = "0";
        panel.mInput.onEndEdit.Invoke(panel.mInput.text);
        Assert.Equal("1", panel.mInput.text);
        panel.OnConfirmBtn();
        // The reported ID is the backpack's ProduceMaterial stack, which is the iron_ore created
        // above.
        Assert.Equal((Items.mUserData.BackpackDict[(int)ItemType.ProduceMaterial][0], 1, false), result);

        panel = (PanelSelectBackpack)UI.OpenUnique(PanelEnum.SelectBackpack, (Action<int, int, bool>)((id, amount, money) => result = (id, amount, money)));
        // In money mode, 80 asked with 50 held reports 50, with ID -1 standing for money instead
        // of an item.
        panel.MoneyToggle.isOn = true;
        panel.mInput.text = "80";
        panel.mInput.onEndEdit.Invoke(panel.mInput.text);
        panel.OnConfirmBtn();
        Assert.Equal((-1, 50, true), result);

        // After a money pick the next pick is an item again.
        panel = (PanelSelectBackpack)UI.OpenUnique(PanelEnum.SelectBackpack, (Action<int, int, bool>)((id, amount, money) => result = (id, amount, money)));
        panel.mItemList.GetItem(0).GetComponent<Toggle>().isOn = true;
        panel.OnConfirmBtn();
        Assert.False(result.money);
    }

    [Fact]
    public void ResourceDetailListsTheInventoryItemsOfTheType()
    {
        StartNewSave();
        Items.CreateItemInInventory("iron_ore", 120);
        Items.CreateItemInInventory("rice", 4);
        // Opened with 2, the panel lists one item info with a stock of 120: the iron_ore counts
        // and the rice does not.
        var panel = (PanelResourceDetail)UI.OpenUnique(PanelEnum.ResourceDetail, 2);
        Assert.Equal(1, panel.InfoList.Count);
        Assert.Equal("120", panel.StockText.text);
        UI.CloseUnique(PanelEnum.ResourceDetail);
        Items.AddMoney(9);
        // The old panel reference shows the new text, so the reopen reused the same cached panel,
        // now showing the 9 money.
        UI.OpenUnique(PanelEnum.ResourceDetail, 1);
        Assert.Equal("9", panel.StockText.text);
    }

    [Fact]
    public void ItemListEditorsWriteBackOnlyOnOkAndEditTheListTheyWereOpenedWith()
    {
        StartNewSave();
        var first = new List<NormalItem> { new NormalItem { InfoID = "rice", MaxAmount = 2 } };
        var second = new List<NormalItem> { new NormalItem { InfoID = "rice", MaxAmount = 1 }, new NormalItem { InfoID = "iron_ore", MaxAmount = 3 } };
        int saved = 0;
        var panel = UI.OpenUnique(PanelEnum.EditorNormalItemList, first, (Action)(() => saved++));
        // Closing without OK must not call the save callback; the final count of 1 comes only from
        // the later OK.
        panel.Container["CloseBtn"].Button.OnPointerClick(null);
        // Reopened (cached) for another list: that list is the one edited.
        UI.OpenUnique(PanelEnum.EditorNormalItemList, second, (Action)(() => saved++));
        var rows = panel.Container["ItemList"].ItemList;
        Assert.Equal(2, rows.Count);
        rows.GetItem(0).GetComponent<CustomToggle>().isOn = true;
        panel.Container["DeleteBtn"].Button.OnPointerClick(null);
        // Delete changes only the panel's working copy; the caller's list keeps both entries until
        // OK.
        Assert.Equal(2, second.Count);
        panel.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.Equal(1, saved);
        Assert.Equal("iron_ore", Assert.Single(second).InfoID);
        // The first list stays untouched, because the reopen switched the panel to the second
        // list.
        Assert.Single(first);

        var randomItems = new List<RandomItem> { new RandomItem { InfoID = "rice", Probability = 0.5f, MinAmount = 1, MaxAmount = 2 } };
        var list = UI.OpenUnique(PanelEnum.EditorRandomItemList, randomItems, (Action)(() => saved++));
        list.Container["ItemList"].ItemList.GetItem(0).GetComponent<CustomToggle>().isOn = true;
        list.Container["ItemList"].ItemList.GetItem(0).GetComponent<TransformContainer.PointerListener>().onDoubleClick(null, null);
        var editor = (PanelEditorRandomItem)UI.GetUniquePanel(PanelEnum.EditorRandomItem);
        editor.Container["Dropdown"].Dropdown.value = (int)ItemType.ProduceMaterial;
        editor.Container["MinAmount"].InputField.text = "0";
        editor.OnEndEditMinAmount();
        editor.OnOKBtn();
        // OK in the single-item editor writes only to the list editor's working copy; the caller's
        // entry changes when the list's own OK is clicked.
        Assert.Equal("rice", randomItems[0].InfoID);
        list.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.Equal(2, saved);
        Assert.Equal((int)ItemType.ProduceMaterial, Items.GetItemInfoByID(randomItems[0].InfoID).Type);
        // After the list's OK, the entry holds an item of the ProduceMaterial type, and MinAmount
        // 0 has been raised to 1.
        Assert.Equal(1, randomItems[0].MinAmount);
    }
}
