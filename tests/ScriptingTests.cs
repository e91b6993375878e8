/*
 * Exercises the scripting layer end to end through the game's singleton models and UI: value
 * editor panels, formulas, triggers and their variables, modifiers, save and load, and value
 * functions. Each test starts a game with StartGame or NewGame from GameTest. It then drives
 * panels by setting their widgets and clicking their buttons, or moves game time on with Frames,
 * and checks the results through the models. Contexts taken from ContextModel are handed back with
 * Recycle before a test ends, and function return data is recycled once it has been read.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class ScriptingTests : GameTest
{
    private static UIManager UI => UIManager.Instance;

    /// <summary>
    /// Finds the named child in the panel's Container and calls its button's click handler with
    /// null event data. This runs the panel's click handling at once, inside the test, without any
    /// input event.
    /// </summary>
    private static void Click(PanelBase panel, string button)
    {
        panel.Container[button].Button.OnPointerClick(null);
    }

    [Fact]
    public void ValueEditorsReturnTheEditedValueOnOK()
    {
        StartGame();
        bool flag = false;
        // The cast gives the lambda a concrete delegate type. Without one, a lambda cannot be
        // passed as a general argument.
        var panel = UI.OpenUnique(PanelEnum.EditorBoolean, false, (Action<bool>)(v => flag = v));
        panel.Container["Toggle"].Toggle.isOn = true;
        Click(panel, "OKBtn");
        Assert.True(flag);
        // OK both hands the value to the callback and closes the panel.
        Assert.False(panel.isOpen);

        double number = 0;
        panel = UI.OpenUnique(PanelEnum.EditorDouble, 1.5, (Action<double>)(v => number = v));
        // The starting value is shown as text, so 1.5 appears as "1.5". OK parses the edited text
        // back, so "2.25" becomes 2.25.
        Assert.Equal("1.5", panel.Container["ValueInputField"].InputField.text);
        panel.Container["ValueInputField"].InputField.text = "2.25";
        Click(panel, "OKBtn");
        Assert.Equal(2.25, number);

        float single = 0;
        panel = UI.OpenUnique(PanelEnum.EditorFloat, 3f, (Action<float>)(v => single = v));
        panel.Container["ValueInputField"].InputField.text = "0.5";
        // CloseBtn throws the edit away. The callback never runs, so single stays 0 rather than
        // 0.5, and the panel is opened again for the OK case.
        Click(panel, "CloseBtn");
        Assert.Equal(0f, single);
        panel = UI.OpenUnique(PanelEnum.EditorFloat, 3f, (Action<float>)(v => single = v));
        panel.Container["ValueInputField"].InputField.text = "0.5";
        Click(panel, "OKBtn");
        Assert.Equal(0.5f, single);

        // The enum picker lists the members (Count left out) and returns the chosen one's value.
        int chosen = -1;
        panel = UI.OpenUnique(PanelEnum.EditorEnum, typeof(TimeUnit), (int)TimeUnit.Hour, (Action<int>)(v => chosen = v));
        var dropdown = panel.Container["TypeDropdown"].Dropdown;
        // Five options once Count is left out. The starting Hour is selected at index 3, and index
        // 1 maps back to Minute.
        Assert.Equal(5, dropdown.options.Count);
        Assert.Equal(3, dropdown.value);
        dropdown.value = 1;
        Click(panel, "OKBtn");
        Assert.Equal((int)TimeUnit.Minute, chosen);

        // Flags: one row per member; ticking and unticking rows sets and clears bits.
        int flags = -1;
        // Starting from IsBuff ticks row 1. Ticking row 0 and unticking row 1 then leaves only row
        // 0's bit, which is Stackable, so the rows follow the members' order.
        panel = UI.OpenUnique(PanelEnum.EditorEnumFlag, typeof(ModifierFlags), (int)ModifierFlags.IsBuff, (Action<int>)(v => flags = v));
        var rows = panel.Container["ContentRoot"].ItemList;
        Assert.Equal(4, rows.Count);
        Assert.True(panel.Container[rows.GetItem(1)].Toggle.isOn);
        panel.Container[rows.GetItem(0)].Toggle.isOn = true;
        panel.Container[rows.GetItem(1)].Toggle.isOn = false;
        Click(panel, "OKBtn");
        Assert.Equal((int)ModifierFlags.Stackable, flags);

        // The list editor changes the caller's list only on OK.
        var list = new List<int> { (int)Season.Summer };
        bool called = false;
        // The list starts as [Summer], so row 1 (Summer) is ticked. The rows below are toggled on
        // the panel only: until OK the list stays [Summer]. OK then replaces its contents with
        // [Winter] and calls the callback, which takes no argument.
        panel = UI.OpenUnique(PanelEnum.EditorEnumList, typeof(Season), list, (Action)(() => called = true));
        rows = panel.Container["ItemList"].ItemList;
        Assert.Equal("Summer", panel.Container[rows.GetItem(1)]["Name"].Text.text);
        panel.Container[rows.GetItem(3)].Toggle.isOn = true;
        panel.Container[rows.GetItem(1)].Toggle.isOn = false;
        Assert.Equal(new[] { (int)Season.Summer }, list);
        Click(panel, "OKBtn");
        Assert.True(called);
        Assert.Equal(new[] { (int)Season.Winter }, list);

        // A function's argument is edited through the editor of its kind.
        var setState = new CustomFunction { FuncType = "SetTriggerState" };
        // InitArgs builds default arguments for the function type. EditValue on argument 1 opens
        // the boolean editor, which is then found with GetUniquePanel.
        setState.InitArgs();
        setState.GetArg(1).EditValue(setState);
        panel = UI.GetUniquePanel(PanelEnum.EditorBoolean);
        panel.Container["Toggle"].Toggle.isOn = true;
        Click(panel, "OKBtn");
        Assert.True(setState.GetArg(1).BoolValue);
        // The unset first argument renders inside a red color tag, and the edited second one as
        // True.
        Assert.Equal("设置 <color=#ff0000>未选择</color> 激活 True", setState.ToDesc(false));
    }

    [Fact]
    public void FormulaConvertsAndCalculatesWithAContext()
    {
        NewGame();
        var context = ContextModel.Instance.GetContext();
        // The shipped (VariableValue(1) + 3) * 2.
        var formular = FormularModel.Instance.GetFormular("CounterDouble");
        TriggerModel.Instance.SetVariableValue(1, 4);
        Assert.Equal(14f, formular.Calculate(context));

        // Init clears the items, so the Add calls below build the expression 8 - 3 - Damage from
        // item indices 0 to 4.
        formular.Init();
        formular.Add(FormularItemType.Constant, 8f);
        formular.Add(FormularItemType.Symbol, (int)FormularSymbolType.Minus);
        formular.Add(FormularItemType.Constant, 3f);
        formular.Add(FormularItemType.Symbol, (int)FormularSymbolType.Minus);
        formular.Add(FormularItemType.IntFunction, null);
        formular.GetItem(4).Function = new CustomFunction { FuncType = "Damage" };
        // PostStack holds item indices in postfix order: 8 3 - Damage -, that is 0 2 1 4 3. Minus
        // is therefore left-associative, and with Damage at 2 the result is (8 - 3) - 2 = 3.
        Assert.Equal(new[] { 0, 2, 1, 4, 3 }, formular.PostStack);
        context.SetIntArg(ContextArgType.Damage, 2);
        Assert.Equal(3f, formular.Calculate(context));

        formular.Add(FormularItemType.Symbol, (int)FormularSymbolType.Multiply);
        formular.Add(FormularItemType.Constant, 2f);
        // Appending * 2 gives 8 - 3 - 2 * 2 = 1, so multiply binds tighter than minus. The two
        // Backspace calls remove those last two items and bring the result back to 3.
        Assert.Equal(1f, formular.Calculate(context));
        formular.Backspace();
        formular.Backspace();
        Assert.Equal(3f, formular.Calculate(context));
        // ToString puts two no-break spaces on each side of a symbol and shows the function item
        // as its description.
        Assert.Equal("8\u00A0\u00A0-\u00A0\u00A03\u00A0\u00A0-\u00A0\u00A0当前造成的伤害", formular.ToString());
        ContextModel.Instance.Recycle(context);
    }

    [Fact]
    public void TriggersRunTheirActionsOnTheirEventWhileTheirConditionsHold()
    {
        NewGame();
        var triggers = TriggerModel.Instance;
        // HourBell counts every quarter from 06:00 (the new game's first) while the count is under
        // 3; Dawn sets variable 2 from the formula at quarter 28.
        for (int quarter = 25; quarter <= 29; quarter++)
        {
            // One frame of 15 advances exactly one quarter, so the loop sees quarters 25 to 29.
            // The count is quarter - 23 capped at 3: at 25 it is 2, because quarters 24 and 25
            // were counted, and it is 3 from 26 on.
            Frames(1, 15f);
            Assert.Equal(quarter, TimeModel.Instance.TotalQuarters);
            Assert.Equal(System.Math.Min(quarter - 23, 3), triggers.GetVariableValue(1));
        }
        // 12 matches CounterDouble with variable 1 at 3: (3 + 3) * 2.
        Assert.Equal(12, triggers.GetVariableValue(2));

        // A failed condition shows its text in a prompt when asked to.
        var context = ContextModel.Instance.GetContext();
        // Running the trigger outside its event still checks its conditions. With the count at 3
        // it fails, and the true argument asks for the failure text in a prompt.
        Assert.False(triggers.ExecuteIgnoreEvent("HourBell", true, context));
        var prompt = UI.GetUniquePanel(PanelEnum.Prompt);
        // The frames let the prompt fill in its text before it is read.
        Frames(10);
        Assert.Equal("钟声已经响过三次", prompt.Container["Content"].TextMeshProUGUI.text);
        prompt.Container["ConfirmBtn"].Button.OnPointerClick(null);
        Frames(20);
        // Once the prompt is confirmed and frames pass, TimeStop is back at 0, so the prompt no
        // longer holds time.
        Assert.Equal(0, TimeModel.Instance.TimeStop);
        // The extra true argument lets the trigger run despite the failed condition, taking the
        // count from 3 to 4.
        Assert.True(triggers.ExecuteIgnoreEvent("HourBell", true, context, true));
        Assert.Equal(4, triggers.GetVariableValue(1));

        // A switched-off trigger no longer runs.
        triggers.SetVariableValue(1, 0);
        triggers.SetTriggerState("HourBell", false);
        Frames(1, 15f);
        Assert.Equal(0, triggers.GetVariableValue(1));

        // Switched off and on again between two events, it still runs once for each.
        triggers.SetTriggerState("HourBell", true);
        Frames(1, 15f);
        triggers.SetTriggerState("HourBell", false);
        triggers.SetTriggerState("HourBell", true);
        Frames(1, 15f);
        // A count of 2 after two quarters shows that toggling the trigger off and on between them
        // neither lost the trigger nor registered it twice.
        Assert.Equal(2, triggers.GetVariableValue(1));
        ContextModel.Instance.Recycle(context);
    }

    [Fact]
    public void VariablesAndDynamicTriggersRoundTripThroughTheSave()
    {
        NewGame();
        var triggers = TriggerModel.Instance;
        triggers.SetVariableValue(1, 5);
        // The dynamic trigger is a separate copy of Dawn with its own ID, which is why switching
        // Dawn off below does not stop it.
        var dynamicTrigger = triggers.AddDynamicTrigger("Dawn");
        triggers.SetTriggerState("Dawn", false);
        CharacterModel.Instance.AddPlayerChr(CharacterModel.Instance.AddChrFromInfo("hero"));
        EventDispatcher.Broadcast<int>("SaveGame", 0);
        // Variable 1 is cleared after saving, so the load has to bring the 5 back.
        triggers.SetVariableValue(1, 0);

        EventDispatcher.Broadcast<int>("LoadUserData", 0);
        Assert.Equal(5, triggers.GetVariableValue(1));
        var loaded = triggers.GetDynamicTrigger(dynamicTrigger.ID);
        // The first event of the loaded copy keeps its argument 0 of 28, the quarter it fires on.
        Assert.Equal(28, loaded.mEvents[0].GetArg(0).IntValue);
        // The dynamic copy of Dawn still fires at quarter 28 though Dawn itself is off.
        triggers.SetTriggerState("HourBell", false);
        Frames(4, 15f);
        // Four quarters from 24 reach 28. With HourBell off, variable 1 stays at 5, and 16 matches
        // CounterDouble: (5 + 3) * 2.
        Assert.Equal(16, triggers.GetVariableValue(2));
    }

    [Fact]
    public void ModifiersAreGeneratedReadByFunctionsAndRecycled()
    {
        NewGame();
        var model = ModifierModel.Instance;
        var info = model.GetModifierInfoByID("Weakened");
        Assert.Equal("虚弱", info.GetName());
        Assert.True(info.HasFlag(ModifierFlags.IsBuff));
        Assert.False(info.HasFlag(ModifierFlags.RemoveAfterCombat));

        var modifier = model.GenerateModifier();
        modifier.InfoID = info.ID;
        modifier.Stack = 3;
        // In a new game the first generated modifier gets ID 1.
        Assert.Same(modifier, model.GetModifier(1));
        var context = ContextModel.Instance.GetContext();
        context.SetObjectArg(ContextArgType.Modifier, modifier);
        var stack = new CustomFunction { FuncType = "ModifierStack" };
        stack.InitArgs();
        stack.GetArg(0).ValueType = (int)FunctionValueType.Function;
        // Argument 0 is switched to a function value. The Modifier function takes no arguments, so
        // it is given an empty ArgList, and the modifier it returns is then read for its stack.
        stack.GetArg(0).Value = new CustomFunction { FuncType = "Modifier", ArgList = new List<FunctionArg>() };
        var result = stack.Execute(context);
        Assert.Equal(3, result.IntValue);
        FunctionModel.Instance.RecycleReturnData(result);

        model.RecycleModifier(modifier.ID);
        Assert.Null(model.GetModifier(1));
        var next = model.GenerateModifier();
        // Generating again reuses the recycled object under a fresh ID, 2, with InfoID cleared.
        // Lookups by the old ID 1 return null.
        Assert.Same(modifier, next);
        Assert.Equal(2, next.ID);
        Assert.Null(next.InfoID);
        ContextModel.Instance.Recycle(context);
    }

    [Fact]
    public void TriggerAndModifierEditorsCreateCopyRenameRemoveAndSave()
    {
        NewGame();
        var triggers = TriggerModel.Instance;
        var created = triggers.CreateTrigger();
        Assert.Equal("New0", created.ID);
        var copy = triggers.CopyTrigger("HourBell", "Bell2");
        // CopyTrigger copies the actions themselves rather than sharing them, and the copy's
        // language data takes the new ID.
        Assert.NotSame(triggers.GetTrigger("HourBell").mActions[0], copy.mActions[0]);
        Assert.Equal("Bell2", copy.GetLanguageData().ID);
        // Copying or renaming onto an existing ID such as Dawn is refused: the copy returns null
        // and the rename returns false.
        Assert.Null(triggers.CopyTrigger("HourBell", "Dawn"));
        Assert.True(triggers.SetTriggerID("Bell2", "Bell3"));
        Assert.False(triggers.SetTriggerID("Bell3", "Dawn"));
        // A lookup of an interaction with no file leaves nothing for the rename to trip on.
        Assert.Null(MapInteractionModel.Instance.GetSpecialInteraction("Missing"));
        // A renamed trigger's special interaction is saved with the new ID.
        Assert.True(triggers.SetTriggerID("Pray", "Prayer"));
        // Loading the interaction under its old key shows that its TriggerID now carries the new
        // name.
        Assert.Equal("Prayer", MapInteractionModel.Instance.LoadSpecialInteraction("Pray").TriggerID);
        triggers.RemoveTrigger("New0");
        triggers.SaveByEditor();
        var files = System.IO.Path.Combine(Root, "Assets/StreamingAssets/GameData/Trigger");
        // SaveByEditor writes each trigger to a folder named by its ID. No folder is left for the
        // name Bell2 that was renamed away or for the removed New0.
        Assert.True(System.IO.File.Exists(files + "/Bell3/Bell3.json"));
        Assert.False(System.IO.Directory.Exists(files + "/Bell2"));
        Assert.False(System.IO.Directory.Exists(files + "/New0"));
        // Reading Bell3 back from disk checks that the name and the nested condition function both
        // survived the save.
        var saved = triggers.LoadTriggerByID("Bell3");
        Assert.Equal("报时钟声", saved.TriggerName);
        Assert.Equal("VariableValue", saved.mConditions[0].GetArg(0).FunctionValue.FuncType);

        var modifiers = ModifierModel.Instance;
        var info = modifiers.AddModifierInfo();
        // A new info gets the ID modifier1 and the default name "name modifier1", which stays with
        // it after the rename to Dazed.
        Assert.Equal("modifier1", info.ID);
        Assert.True(modifiers.SetModifierID("modifier1", "Dazed"));
        var clone = modifiers.CloneModifierInfo(info, "Dazed2");
        // The copy's name is its own: renaming it leaves the original's.
        clone.GetLanguageData().SetText("Name", "dazed copy");
        Assert.Equal("dazed copy", clone.GetName());
        Assert.Equal("name modifier1", info.GetName());
        Assert.Null(modifiers.CloneModifierInfo(info, "Weakened"));
        // Loading by the new ID still gives the original name, not the clone's edited one.
        Assert.Equal("name modifier1", modifiers.LoadModifierInfoByID("Dazed").GetName());
    }

    [Fact]
    public void ModifiersOnACharacterStackGiveTheirStateFireTheirEventsAndAreRecycled()
    {
        NewGame();
        var chr = CharacterModel.Instance.AddChrFromInfo("hero");
        // The Weakness trigger copies the modifier's stack into variable 3 when it is added or stacked.
        chr.AddModifier(null, null, -1, "Weakened", 0, 3, 2);
        Assert.Equal(2, TriggerModel.Instance.GetVariableValue(3));
        Assert.True(chr.CheckModifierState(ModifierState.Weak));
        Assert.False(chr.CheckModifierState(ModifierState.Busy));
        int id = chr.ModifierIDMap["Weakened"][0];
        chr.AddModifier(null, null, -1, "Weakened", 1, 3, 1);
        Assert.Equal(3, TriggerModel.Instance.GetVariableValue(3));
        Assert.Single(chr.ModifierIDMap["Weakened"]);
        Assert.Equal(chr.ID, ModifierModel.Instance.GetModifier(id).TargetChrID);

        // Not stackable: added again it is renewed at its stack; not unique: it stands again.
        var info = ModifierModel.Instance.GetModifierInfoByID("Weakened");
        // With IsBuff alone the info is not Stackable. Adding again keeps stack 3 but renews the
        // duration to 5.
        info.Flags = (int)ModifierFlags.IsBuff;
        chr.AddModifier(null, null, -1, "Weakened", 2, 5, 4);
        Assert.Equal(3, ModifierModel.Instance.GetModifier(id).Stack);
        Assert.Equal(5, ModifierModel.Instance.GetModifier(id).Duration);
        // With NotUnique alone, adding creates a second instance under the same info ID.
        info.Flags = (int)ModifierFlags.NotUnique;
        chr.AddModifier(null, null, -1, "Weakened", 2, 5, 4);
        Assert.Equal(2, chr.ModifierIDMap["Weakened"].Count);

        // RemoveState takes away the modifiers that give Weak and recycles them, so the original
        // ID no longer resolves.
        chr.RemoveState(ModifierState.Weak);
        Assert.False(chr.CheckModifierState(ModifierState.Weak));
        Assert.Null(ModifierModel.Instance.GetModifier(id));
    }

    [Fact]
    public void PrerequisiteEditorEditsACopyAndReturnsItOnOK()
    {
        StartGame();
        var prerequisite = new MartialPrerequisite { Type = PrerequisiteType.Property, DataMap = new Dictionary<string, int> { { "1", 5 } } };
        MartialPrerequisite edited = null;
        var panel = UI.OpenUnique(PanelEnum.EditorPrerequisite, null, prerequisite, (Action<MartialPrerequisite>)(p => edited = p));
        var rows = panel.Container["ItemList"].ItemList;
        // DataMap keys are property numbers held as strings, and each row shows the property's
        // name.
        Assert.Equal(((CharacterPropertyType)1).ToChinese(), panel.Container[rows.GetItem(0)]["Name"].Text.text);
        var field = panel.Container[rows.GetItem(0)]["InputField"].InputField;
        field.text = "8";
        // Setting text does not raise onEndEdit, so it is invoked by hand, as the panel reads the
        // value there.
        field.onEndEdit.Invoke("8");
        // Add opens the enum picker; the picked property joins with 0.
        Click(panel, "AddBtn");
        var picker = UI.GetUniquePanel(PanelEnum.EditorEnum);
        picker.Container["TypeDropdown"].Dropdown.value = 0;
        Click(picker, "OKBtn");
        Assert.Equal(2, rows.Count);
        Click(panel, "OKBtn");
        Assert.Equal(8, edited.DataMap["1"]);
        Assert.Equal(2, edited.DataMap.Count);
        // The callback receives an edited copy with 8 and the added property. The caller's
        // prerequisite keeps 5.
        Assert.Equal(5, prerequisite.DataMap["1"]);
        Assert.False(panel.isOpen);
    }

    [Fact]
    public void ValueFunctionsReadCharactersItemsPlacesBuildingsAndTheContext()
    {
        var leader = GameTest.NewGame();
        var context = ContextModel.Instance.GetContext();
        // Run takes IntValue for Int results and ObjectValue for the rest, so ints come back
        // boxed. It recycles the return data before returning the value.
        object Run(CustomFunction function)
        {
            var data = function.Execute(context);
            object value = data.ReturnType == FunctionReturnType.Int ? data.IntValue : data.ObjectValue;
            FunctionModel.Instance.RecycleReturnData(data);
            return value;
        }

        int hp = (int)CharacterPropertyType.HP;
        Assert.Equal(leader.GetCurrentValue(CharacterPropertyType.HP), Run(Fn("GetCharacterProperty", Fn("GetLeader"), hp)));
        Assert.Equal(leader.GetFullName(), Run(Fn("GetCharacterName", Fn("GetCharacterByID", leader.ID))));
        // The matching list reads each member as the selected character.
        var recruit = CharacterModel.Instance.AddChrFromInfo("hero");
        CharacterModel.Instance.AddPlayerChr(recruit);
        // Compares the ID of the character currently being filtered with the recruit's ID.
        var isRecruit = Fn("CompareValue", Fn("GetCharacterID", Fn("GetFilterCharacter")), (int)CompareType.Equal, recruit.ID, "");
        // The leader plus the recruit make 2 player characters.
        Assert.Equal(2, Run(Fn("GetCharacterListAmount", Fn("GetPlayerCharacterList"))));
        Assert.Same(recruit, Run(Fn("GetRandomCharacterFromList", Fn("GetPlayerCharacterListMatching", isRecruit))));

        ItemModel.Instance.AddMoney(50);
        ItemModel.Instance.CreateItemInBackpack("rice", 3);
        Assert.Equal(ItemModel.Instance.GetMoney(), Run(Fn("GetMoney")));
        Assert.Equal(3, Run(Fn("GetBackpackItemAmount", "rice")));
        Assert.Equal(ItemModel.Instance.MaxBackpackLoad - ItemModel.Instance.CurrentBackpackLoad, Run(Fn("GetSpareLoad")));

        var place = MapModel.Instance.mUserData;
        // A map region is written as location and region joined by a slash.
        Assert.Equal(place.LocationID + "/" + place.RegionID, Run(Fn("GetPlayerMapRegion")));
        Assert.Equal(place.LocationID, Run(Fn("GetMapFromMapRegion", Fn("GetPlayerMapRegion"))));
        // Counts by hand the entities in the player's region, to compare with the function's
        // count.
        int here = 0;
        foreach (var entity in MapEntityModel.Instance.GetAllEntityDataMap().Values)
            here += entity.LocationID == place.LocationID && entity.RegionID == place.RegionID ? 1 : 0;
        Assert.Equal(here, Run(Fn("GetRegionEntityAmount", Fn("GetPlayerMapRegion"))));

        var building = BuildingModel.Instance.AddBuilding((int)BuildingType.Farm);
        Assert.Equal(BuildingModel.Instance.GetBuildingName(building.InfoID), Run(Fn("GetBuildingName", Fn("GetBuildingByID", building.ID))));
        // A new game starts with no farm, so the one just added makes 1.
        Assert.Equal(1, Run(Fn("BuildingAmount", (int)BuildingType.Farm)));

        // A context slot: the battle entity a fight hands on.
        context.SetObjectArg(ContextArgType.TriggerBattleEntity, new BattleEntity { mChr = leader, Team = (int)TeamType.My });
        Assert.Equal(leader.GetMaxValue(CharacterPropertyType.HP), Run(Fn("GetBattleEntityPropertyMax", Fn("TriggerBattleEntity"), hp)));
        ContextModel.Instance.Recycle(context);
    }
}
