using System;
using System.Collections.Generic;
using Xunit;

public class ScriptingTests : GameTest
{
    private static UIManager UI => UIManager.Instance;

    private static void Click(PanelBase panel, string button)
    {
        panel.Container[button].Button.OnPointerClick(null);
    }

    [Fact]
    public void ValueEditorsReturnTheEditedValueOnOK()
    {
        StartGame();
        bool flag = false;
        var panel = UI.OpenUnique(PanelEnum.EditorBoolean, false, (Action<bool>)(v => flag = v));
        panel.Container["Toggle"].Toggle.isOn = true;
        Click(panel, "OKBtn");
        Assert.True(flag);
        Assert.False(panel.isOpen);

        double number = 0;
        panel = UI.OpenUnique(PanelEnum.EditorDouble, 1.5, (Action<double>)(v => number = v));
        Assert.Equal("1.5", panel.Container["ValueInputField"].InputField.text);
        panel.Container["ValueInputField"].InputField.text = "2.25";
        Click(panel, "OKBtn");
        Assert.Equal(2.25, number);

        float single = 0;
        panel = UI.OpenUnique(PanelEnum.EditorFloat, 3f, (Action<float>)(v => single = v));
        panel.Container["ValueInputField"].InputField.text = "0.5";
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
        Assert.Equal(5, dropdown.options.Count);
        Assert.Equal(3, dropdown.value);
        dropdown.value = 1;
        Click(panel, "OKBtn");
        Assert.Equal((int)TimeUnit.Minute, chosen);

        // Flags: one row per member; ticking and unticking rows sets and clears bits.
        int flags = -1;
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
        panel = UI.OpenUnique(PanelEnum.EditorEnumList, typeof(Season), list, (Action)(() => called = true));
        rows = panel.Container["ItemList"].ItemList;
        Assert.Equal("Summer", panel.Container[rows.GetItem(1)]["Name"].Text.text);
        panel.Container[rows.GetItem(3)].Toggle.isOn = true;
        panel.Container[rows.GetItem(1)].Toggle.isOn = false;
        Assert.Equal(new[] { (int)Season.Summer }, list);
        Click(panel, "OKBtn");
        Assert.True(called);
        Assert.Equal(new[] { (int)Season.Winter }, list);
    }
}
