/*
 * Checks the character layer in a started game with a named leader: stats built from an info and
 * its equipment, save and reload, the stat max/factor/constant rules, items, skill experience,
 * scheduling, and the two selection screens. The Chrs and UI shortcuts reach the singletons, and
 * results are read both from model data and from panel widgets.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Xunit;

public class CharacterTests : GameTest
{
    private static CharacterModel Chrs => CharacterModel.Instance;
    private static UIManager UI => UIManager.Instance;

    /// <summary>
    /// The leader name is set here so that asserts can compare it with GetName.
    /// </summary>
    private static Character StartWithMember()
    {
        return NewGame(leader: "掌门");
    }

    [Fact]
    public void CharacterFromInfoWearsItsEquipmentAndIsSaved()
    {
        var chr = StartWithMember();
        Assert.Equal("掌门", chr.GetName());
        Assert.Equal(chr.ID, Chrs.mUserData.LeaderChrID);
        Assert.Equal(150, chr.GetMaxValue(CharacterPropertyType.HP));
        Assert.Equal(2, chr.GetSkillData(SkillType.Farming).Level);
        Assert.Equal("iron_sword", chr.GetWeapon().InfoID);
        Assert.Equal(chr.ID, chr.GetWeapon().GetProperty(ItemProperty.WearedChrID));
        // Def 5 and the cloth's +5.
        Assert.Equal(10, chr.GetCurrentValue(CharacterPropertyType.Def));

        // HP drops from 150 to 110 before the save, so the reload can show the change survived.
        chr.ChangeStatRawValue(CharacterPropertyType.HP, -40);
        EventDispatcher.Broadcast("SaveGame", 0);
        EventDispatcher.Broadcast("LoadUserData", 0);
        var loaded = Chrs.GetLeader();
        // Loading builds a new leader object, yet its HP and its equipped Def carry over.
        Assert.NotSame(chr, loaded);
        Assert.Equal(110, loaded.GetCurrentValue(CharacterPropertyType.HP));
        Assert.Equal(10, loaded.GetCurrentValue(CharacterPropertyType.Def));
    }

    [Fact]
    public void StatRulesApplyMaxFactorConstantAndClear()
    {
        var chr = StartWithMember();
        var hp = chr.GetStat(CharacterPropertyType.HP);
        // A constant of 50 raises max from 150 to 200, and current follows it.
        hp.ChangeConstant(50);
        Assert.Equal(200, hp.MaxValue);
        Assert.Equal(200, hp.CurrentValue);
        // The factor is taken on the base alone: 150 × 1.5 + 50 = 275.
        hp.ChangeFactor(50);
        Assert.Equal(275, hp.MaxValue);
        // Current stops at 0 rather than going negative.
        hp.ChangeCurrentRawValue(-300);
        Assert.Equal(0, hp.CurrentValue);
        hp.ClearFactorAndConstant();
        Assert.Equal(150, hp.MaxValue);
        // An effective max factor of -50 caps current at half of 150: a raw value of 100 reads 75,
        // and the normalized value is 1.
        hp.ChangeEffectiveMaxFactor(-50);
        hp.SetCurrentRawValue(100);
        Assert.Equal(75, hp.CurrentValue);
        Assert.Equal(1f, hp.CurrentValueNormalized);

        // A plain stat has no max: only its value moves, within the property's range.
        var moral = chr.GetStat(CharacterPropertyType.Moral);
        moral.ChangeConstant(30);
        // Adding 30 and then taking 80 leaves the value floored at 0.
        moral.ChangeCurrentRawValue(-80);
        Assert.Equal(0, moral.CurrentValue);
        moral.ClearRawValue();
        Assert.Equal(0, moral.CurrentValue);

        CharacterStatUtility.Instance.UpdateAllStat(chr);
        // A second update leaves Def at 10, so equipment bonuses do not stack across updates.
        CharacterStatUtility.Instance.UpdateAllStat(chr);
        Assert.Equal(10, chr.GetCurrentValue(CharacterPropertyType.Def));
        var cloth = chr.GetArmor();
        chr.UnEquipItem(cloth);
        Assert.Equal(5, chr.GetCurrentValue(CharacterPropertyType.Def));
        // EquipItem returns null here, and the cloth is marked as worn by this character again.
        Assert.Null(chr.EquipItem(cloth, true));
        Assert.Equal(chr.ID, cloth.GetProperty(ItemProperty.WearedChrID));
        Assert.Equal(10, chr.GetCurrentValue(CharacterPropertyType.Def));
    }

    [Fact]
    public void ItemsHealAndCraftsLevelUp()
    {
        var chr = StartWithMember();
        // An injury of 1000 on its own leaves the health text unchanged. Only the HP loss below
        // changes it.
        chr.AddInjury("waishang", 1000);
        Assert.Equal("健康", chr.GetHealthDesc());
        chr.ChangeStatRawValue(CharacterPropertyType.HP, -100);
        Assert.Equal("重伤", chr.GetHealthDesc());
        ItemModel.Instance.CreateItemInBackpack("jinchuang", 1);
        var medicine = ItemModel.Instance.GetItemDataByID(ItemModel.Instance.mUserData.BackpackDict[(int)ItemType.Medicine][0]);
        // The medicine raises HP from 50 to 100, halves the injury from 1000 to 500 and uses up
        // the only backpack medicine.
        chr.UseItem(medicine);
        Assert.Equal(100, chr.GetCurrentValue(CharacterPropertyType.HP));
        Assert.Equal(500, chr.InjuryMap["waishang"].Value);
        Assert.Empty(ItemModel.Instance.mUserData.BackpackDict[(int)ItemType.Medicine]);

        // 25 experience alone does not reach level 3.
        chr.UpdateSkillExp(SkillType.Farming, 25);
        Assert.Equal(2, chr.GetSkillData(SkillType.Farming).Level);
        // 10 experience with the 2f multiplier crosses into level 3 and leaves 5 experience over.
        chr.UpdateSkillExp(SkillType.Farming, 10, 2f);
        Assert.Equal(3, chr.GetSkillData(SkillType.Farming).Level);
        Assert.Equal(5f, chr.GetSkillData(SkillType.Farming).Exp);
    }

    [Fact]
    public void MembersAreScheduledAndUnscheduled()
    {
        var chr = StartWithMember();
        Assert.True(chr.CanWork((int)DispatchType.Cultivate));
        // Schedules Cultivate at building 5; the dispatch name then reflects it.
        Chrs.ScheduleChr(chr.ID, (int)DispatchType.Cultivate, 5);
        var workData = SchoolModel.Instance.GetWorkData(chr.ID);
        Assert.Equal(DispatchType.Cultivate, workData.Schedule);
        Assert.Equal(5, workData.ScheduleBuildingID);
        Assert.Equal("正在耕种", Chrs.GetDispatchingNameByChrID(chr.ID));
        // Unscheduling clears the schedule name and resets the building ID to -1.
        Chrs.UnScheduleChr(chr.ID);
        Assert.Equal("空闲", Chrs.GetScheduleNameByChrID(chr.ID));
        Assert.Equal(-1, workData.ScheduleBuildingID);

        // A forbidden skill blocks the work that needs it.
        chr.GetSkillData(SkillType.Farming).Forbidden = true;
        Assert.False(chr.CanWork((int)DispatchType.Cultivate));
    }

    [Fact]
    public void SelectCharacterLocksTheOthersAtTheLimit()
    {
        var chr = StartWithMember();
        var other = Chrs.AddChrFromInfo("farmer");
        Chrs.AddPlayerChr(other);
        List<int> picked = null;
        // Opens with a limit of 1, a callback that stores the chosen IDs, an empty label function,
        // ascending ID order and true.
        var panel = UI.OpenUnique(PanelEnum.SelectCharacter, 1, (Action<List<int>>)(list => picked = list),
            (Func<int, string>)(id => string.Empty), (Comparison<int>)((a, b) => a.CompareTo(b)), true);
        var rows = panel.Container["ChrItemlist"].ItemList;
        Assert.Equal("正在空闲", rows.GetItem(0).Find("Summary/Dispatch/DispatchText").GetComponent<TMPro.TextMeshProUGUI>().text);
        var ok = panel.Container["OKBtn"].Button;
        Assert.False(ok.interactable);
        // At the limit of one, turning a row on disables the other rows, and turning it off
        // enables them again.
        rows.GetItem(1).GetComponent<Toggle>().isOn = true;
        Assert.True(ok.interactable);
        Assert.False(rows.GetItem(0).GetComponent<Toggle>().interactable);
        rows.GetItem(1).GetComponent<Toggle>().isOn = false;
        Assert.True(rows.GetItem(0).GetComponent<Toggle>().interactable);
        rows.GetItem(0).GetComponent<Toggle>().isOn = true;
        // OK hands the chosen list to the callback and closes the panel.
        ok.OnPointerClick(null);
        Assert.Equal(new List<int> { chr.ID }, picked);
        Assert.False(panel.isOpen);
    }

    [Fact]
    public void SelectCharacterInfoKeepsTheLimitAndSkipsRepeats()
    {
        StartWithMember();
        List<string> picked = null;
        // Opens with a limit of 1, and the callback copies the list it is given.
        var panel = UI.OpenUnique(PanelEnum.SelectCharacterInfo, (Action<List<string>>)(list => picked = new List<string>(list)), 1);
        var selectable = panel.Container["SelectableScrollRect"]["ChrInfoList"].ItemList;
        var selected = panel.Container["SelectedScrollRect"]["ChrInfoList"].ItemList;
        var infos = Chrs.GetAllChrInfoList();
        Assert.Equal(infos.Count, selectable.Count);
        // other is whichever of index 0 or 1 is not hero.
        int hero = infos.FindIndex(info => info.ID == "hero"), other = hero == 0 ? 1 : 0;
        // Selecting other twice adds it only once. Hero is then refused at the limit, so the
        // selection holds one entry.
        panel.Container[selectable.GetItem(other)]["SelectBtn"].Button.OnPointerClick(null);
        panel.Container[selectable.GetItem(other)]["SelectBtn"].Button.OnPointerClick(null);
        panel.Container[selectable.GetItem(hero)]["SelectBtn"].Button.OnPointerClick(null);
        Assert.Equal(1, selected.Count);
        panel.Container[selected.GetItem(0)]["DeleteBtn"].Button.OnPointerClick(null);
        Assert.Equal(0, selected.Count);
        // OK with nothing selected leaves the panel open.
        panel.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.True(panel.isOpen);
        panel.Container[selectable.GetItem(hero)]["SelectBtn"].Button.OnPointerClick(null);
        panel.Container["OKBtn"].Button.OnPointerClick(null);
        Assert.Equal(new List<string> { "hero" }, picked);
    }
}
