using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J43 debug panel rows, J44 scenes and cameras (the editor hub is clicked in UITests).
/// </summary>
public class EditorHubTests : GameTest
{
    private static UIManager UI => UIManager.Instance;

    // Opens the debug panel and clicks the row with the label: the row closes the panel.
    private static void ClickRow(string label)
    {
        ClickRow(UI.OpenUnique(PanelEnum.Debug), "OperationItemList", label);
    }

    private static void ClickRow(PanelBase panel, string list, string label)
    {
        var rows = panel.Container[list].ItemList;
        for (int i = 0; i < rows.Count; i++)
        {
            if (rows.GetItem(i).Find("Text").GetComponent<Text>().text == label)
            {
                rows.GetItem(i).GetComponent<Button>().OnPointerClick(null);
                Assert.False(panel.isOpen);
                return;
            }
        }
        Assert.Fail(label);
    }

    // Types the value into the open integer/time/string editor and confirms.
    private static void Enter(PanelEnum editor, object value)
    {
        var panel = UI.GetUniquePanel(editor);
        Assert.True(panel.isOpen, editor.ToString());
        panel.Container["ValueInputField"].InputField.text = value.ToString();
        panel.Container["OKBtn"].Button.OnPointerClick(null);
    }

    [Fact]
    public void DebugRowsChangeTheGameAsTheySay()
    {
        NewGameWithMember();
        int money = ItemModel.Instance.GetMoney();
        ClickRow("全建筑+掌门武功");
        Assert.Equal(money + 2000, ItemModel.Instance.GetMoney());

        Assert.True(BuildingModel.Instance.GetBuildingCount(0) > 0);

        // A full stack of every item; money goes to the purse, which holds at most 1000000.
        ClickRow("添加全部物品");
        string moneyID = ItemModel.Instance.mGameData.MoneyID;
        foreach (var kvp in ItemModel.Instance.GetAllItemInfoMap())
        {
            Assert.Equal(kvp.Key == moneyID ? 1000000 : kvp.Value.MaxStack, kvp.Key == moneyID ? ItemModel.Instance.GetMoney() : ItemModel.Instance.GetInventoryItemAmount(kvp.Key));
        }

        // An item picked from the list, in the amount entered.
        ClickRow("添加仓库物品");
        ClickRow(UI.GetUniquePanel(PanelEnum.SelectItemInfo), "ItemInfoList", ItemModel.Instance.GetItemInfoByID("rice").GetName());
        Enter(PanelEnum.EditorInteger, 5);
        Assert.Equal(ItemModel.Instance.GetItemInfoByID("rice").MaxStack + 5, ItemModel.Instance.GetInventoryItemAmount("rice"));

        // Each weapon slot gets its own skill: the staff slot the staff skill levelled with the rest.
        ClickRow("全角色武功");
        Character chr = CharacterModel.Instance.GetChrByID(CharacterModel.Instance.mUserData.LeaderChrID);
        Assert.Equal(MartialSkillModel.MartialID.DuguJiujian, chr.EquipMartialSkillMap[(int)MartialSkillType.Sword]);
        Assert.Equal(MartialSkillModel.MartialID.DagouBang, chr.EquipMartialSkillMap[(int)MartialSkillType.Staff]);

        int chrCount = CharacterModel.Instance.GetPlayerChrIDList().Count;
        ClickRow("CreateChr");
        Enter(PanelEnum.EditorInteger, 2);
        Assert.Equal(chrCount + 2, CharacterModel.Instance.GetPlayerChrIDList().Count);

        // Year 1, month 2, day 3, 12:15 (quarter 1, shown as 5 in an even hour).
        ClickRow("设置时间");
        Enter(PanelEnum.EditorTime, 1203121);
        Frames(1);
        var date = TimeModel.Instance.mUserData.GameDateTime;
        Assert.Equal(new[] { 1, 2, 3, 12, 5 }, new[] { date.Years, date.Months, date.Days, date.Hours, date.Quarters });
    }

    [Fact]
    public void StringEditorHandsTheTypedTextToTheEditorThatAsked()
    {
        NewGameWithMember();
        var editor = (PanelEditorQuest)UI.OpenUnique(PanelEnum.EditorQuest);
        editor.OnNewBtn();
        Enter(PanelEnum.EditorString, "Q9");
        Assert.NotNull(QuestModel.Instance.GetQuestInfo("Q9"));
        Assert.False(UI.GetUniquePanel(PanelEnum.EditorString).isOpen);
    }

    [Fact]
    public void SchoolEventRowRunsAnEventOnTheNextQuarter()
    {
        NewGameWithMember();
        SchoolModel.Instance.mGameData.EventProbability = 1;
        Frames(15, 1f);
        int asked = TriggerModel.Instance.GetVariableValue(4);
        int next = SchoolModel.Instance.mUserData.NextEventTime;
        Assert.True(next > TimeModel.Instance.TotalQuarters);
        Frames(15, 1f);
        Assert.Equal(asked, TriggerModel.Instance.GetVariableValue(4));

        // The shipped event (the Pray trigger) counts one more lesson; the next check is set ahead.
        ClickRow("TriggerSchoolEvent");
        Frames(15, 1f);
        Assert.Equal(asked + 1, TriggerModel.Instance.GetVariableValue(4));
        Assert.True(SchoolModel.Instance.mUserData.NextEventTime > TimeModel.Instance.TotalQuarters);
    }

    [Fact]
    public void AsyncSceneLoadCallsBackOnceAndANewerLoadCancelsTheOlder()
    {
        StartGame();
        int first = 0, second = 0;
        ScenesManager.Instance.LoadSceneAsync("Battle", () => first++);
        ScenesManager.Instance.LoadSceneAsync("City", () => second++);
        Frames(3);
        Assert.Equal(0, first);
        Assert.Equal(1, second);
        Assert.Equal("City", SceneManager.GetActiveScene().name);

        // A load started from a callback is cancelled by a newer one too.
        int third = 0;
        ScenesManager.Instance.LoadSceneAsync("Battle", () => ScenesManager.Instance.LoadSceneAsync("City", () => third++));
        Frames(1);
        ScenesManager.Instance.LoadSceneAsync("Map", () => second++);
        Frames(3);
        Assert.Equal(0, third);
        Assert.Equal(2, second);

        ScenesManager.Instance.LoadScene("Main");
        Frames(1);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DemoButtonsTiltTheCameraAndTheSelectorTargetsTaggedObjects()
    {
        var camGo = new GameObject("Main Camera") { tag = "MainCamera" };
        camGo.AddComponent<Camera>();
        camGo.transform.position = new Vector3(0, 0, -10);
        var demo = new GameObject("Demo").AddComponent<DemoScene>();
        demo.btn45 = new GameObject("Btn45").AddComponent<Button>();
        demo.btn90 = new GameObject("Btn90").AddComponent<Button>();
        Frames(1);
        demo.btn45.OnPointerClick(null);
        Assert.Equal(45f, camGo.transform.localEulerAngles.x, 1);
        demo.btn90.OnPointerClick(null);
        Assert.Equal(90f, camGo.transform.localEulerAngles.x, 1);

        // A click on a tagged object makes the camera follow it; a click on another lets go.
        var selector = camGo.AddComponent<TargetSelector>();
        selector.targetsTag = "Target";
        var target = new GameObject("Target") { tag = "Target" };
        target.AddComponent<BoxCollider>();
        var wall = new GameObject("Wall");
        wall.AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(5, 0, 0);
        Frames(1);
        Click(Vector3.zero);
        Assert.Same(target.transform, camGo.GetComponent<RTS_Cam.RTS_Camera>().targetFollow);
        Click(new Vector3(5, 0, 0));
        Assert.Null(camGo.GetComponent<RTS_Cam.RTS_Camera>().targetFollow);
    }

    private static void Click(Vector3 position)
    {
        Input.SetMousePosition(position);
        Input.SetMouseButton(0, true);
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(1);
    }
}
