/*
 * Checks LocalizationManager against the shipped language file and name data. It covers text
 * lookup and formatting, Chinese numerals and calendar names, random names, and forms of address
 * that depend on age gap, gender and class. It also drives the localization editor panel. The
 * editor test saves and then calls L.Reset, proving its changes were written out and not just held
 * in memory. Click and EndEdit stand in for a button press and a finished text edit.
 */
using Xunit;

public class LocalizationTests : GameTest
{
    private static LocalizationManager L => Singleton<LocalizationManager>.Instance;

    [Fact]
    public void TextsAndFormatsComeFromTheShippedLanguageFile()
    {
        StartGame();
        Assert.Equal("无", L.GetText(ConstText.NoneText));
        Assert.Equal("甲", L.GetText(ConstText.TianGan[0]));
        Assert.Equal("张三完成了研究", L.Format(ConstText.ChrFinishResearch, "张三"));
        // ID -1 yields a default text; an unknown ID such as 9999 yields null from both GetText
        // and Format.
        Assert.Equal("缺省文本", L.GetText(-1));
        Assert.Null(L.GetText(9999));
        Assert.Null(L.Format(9999, 1));
        // ReplaceParam fills the ENTITY placeholder by name; FormatParamMap maps a parameter name
        // to its bracketed placeholder.
        Assert.Equal("你打了李四一下", L.GetText(ConstText.HitMsg).ReplaceParam("ENTITY", "李四"));
        Assert.Equal("[Attacker]", L.FormatParamMap["Attacker"]);
        // The editor lists a class's texts up to its Count: the config must match the language file.
        for (int i = 0; i < L.GetClassCount(); i++)
        {
            var config = L.GetClassConfigByIndex(i);
            int texts = 0;
            // Counts the IDs in [StartIndex, StartIndex + Capacity) that hold a text; the class's
            // Count must equal this tally.
            for (int id = config.StartIndex; id < config.StartIndex + config.Capacity; id++) texts += L.ContainsText(id) ? 1 : 0;
            Assert.True(texts == config.Count, $"LocalizationConfig.json: class {config.ID} has Count {config.Count}, the language file {texts} texts");
        }
    }

    [Fact]
    public void ChineseNumbersAndDates()
    {
        StartGame();
        Assert.Equal("五", L.GetChineseNumber(5));
        // 15 drops the leading 一, while 105 and 1001 insert 零 for each run of skipped places.
        Assert.Equal("十五", L.GetChineseNumber(15));
        Assert.Equal("二十", L.GetChineseNumber(20));
        Assert.Equal("一百零五", L.GetChineseNumber(105));
        Assert.Equal("一千零一", L.GetChineseNumber(1001));
        Assert.Equal("甲子", L.GetChineseYear(1));
        // Years 1 and 11 share the first stem, so the stems repeat every ten years.
        Assert.Equal("甲戌", L.GetChineseYear(11));
        // Hours 23 and 0 both map to the first branch and hour 1 to the next; 24 is out of range
        // and gives the none text.
        Assert.Equal("子", L.GetChineseHour(23));
        Assert.Equal("子", L.GetChineseHour(0));
        Assert.Equal("丑", L.GetChineseHour(1));
        Assert.Equal("无", L.GetChineseHour(24));
        Assert.Equal("初", L.GetChineseQuarter(0));
        // Index 0 wraps to the tenth stem.
        Assert.Equal("癸", L.GetChineseTiangan(0));
    }

    [Fact]
    public void RandomNamesComeFromTheNameData()
    {
        StartGame();
        var data = DataManager.Instance.Load<NameData>("Localizations/NameData", DataType.Game);
        string surname = L.GenerateSurname();
        Assert.Contains(surname, data.SurNameList);
        Assert.Contains(L.GeneratePersonalName(1), data.NameMap["1"]);
        string name = L.GenerateChineseName(0);
        // A generated full name must split into one listed surname followed by a personal name
        // from NameMap["0"].
        Assert.Contains(data.SurNameList, s => name.StartsWith(s) && data.NameMap["0"].Contains(name.Substring(s.Length)));
        string monk = L.GenerateMonkName(1);
        // A monk name begins with the generation name stored for generation 1.
        Assert.StartsWith(data.MonkGenerationNameMap[1], monk);
    }

    [Fact]
    public void AppellationsFollowAgeGenderAndClass()
    {
        NewGame(leader: "林平之");
        var young = CharacterModel.Instance.AddChrFromInfo("hero");
        var old = CharacterModel.Instance.AddChrFromInfo("farmer");
        young.age = 20;
        // A 15-year gap (20 against 35) selects the elder or junior forms, depending on which
        // argument is the older one.
        old.age = 35;

        // Speaker 15 years younger / older than a man.
        Assert.Equal("林大哥", L.GetSurnameRespectAppellation(young, old));
        Assert.Equal("平之大哥", L.GetPersonalNameRespectAppellation(young, old));
        Assert.Equal("大哥哥", L.GetRespectAppellation(young, old));
        Assert.Equal("直娘贼", L.GetRudeAppellation(young, old));
        Assert.Equal("林少侠", L.GetSurnameRespectAppellation(old, young));
        Assert.Equal("平之少侠", L.GetPersonalNameRespectAppellation(old, young));
        Assert.Equal("小王八蛋", L.GetRudeAppellation(old, young));
        // Nearly of an age: brother to a man, young master from a woman; an older woman is a sister.
        old.age = 25;
        Assert.Equal("林兄弟", L.GetSurnameRespectAppellation(old, young));
        old.gender = 1;
        Assert.Equal("林公子", L.GetSurnameRespectAppellation(old, young));
        Assert.Equal("平之姐姐", L.GetPersonalNameRespectAppellation(young, old));
        Assert.Equal("臭娘们", L.GetRudeAppellation(young, old));

        // How one names oneself: by gender, class and age.
        Assert.Equal("奴家", L.GetSelfPoliteAppellation(old));
        Assert.Equal("老娘", L.GetSelfRudeAppellation(old));
        Assert.Equal("在下", L.GetSelfPoliteAppellation(young));
        young.age = 60;
        // At 60 the same man switches to the old man's self terms.
        Assert.Equal("老夫", L.GetSelfPoliteAppellation(young));
        Assert.Equal("老子", L.GetSelfRudeAppellation(young));
    }

    [Fact]
    public void EditorAddsAClassAndTextsChangesAnIDRemovesATextAndSaves()
    {
        StartGame();
        ((PanelEditorMain)UIManager.Instance.OpenUnique(PanelEnum.EditorMain)).OnLocalizationEditorBtnClick();
        var panel = UIManager.Instance.GetUniquePanel(PanelEnum.EditorLocalization);
        var c = panel.Container;
        Assert.True(panel.isOpen);
        // The text list starts on the first class, showing that class's Count rows.
        Assert.Equal(L.GetClassConfigList()[0].Count, c["TextItemlist"].ItemList.Count);

        // The new class's row is selected: its range fills the class fields.
        Click(c, "AddClassBtn");
        // The count rises to 4, so the new class is index 3, and its range starts at 30000.
        Assert.Equal(4, L.GetClassCount());
        Assert.Equal("30000", c["StartIndexInputField"].InputField.text);
        Assert.Equal(0, c["TextItemlist"].ItemList.Count);
        EndEdit(c, "ClassNameInputField", "新类");
        Assert.Equal("新类", c[c["ClassItemlist"].ItemList.GetItem(3)]["NameText"].Text.text);
        // A moved class lists its texts anew: the next text takes the new start.
        EndEdit(c, "StartIndexInputField", "40000");
        Click(c, "AddBtn");
        Assert.Equal("40000", c["IDInputField"].InputField.text);
        // The text added at 40000 is removed before the class moves back to 30000.
        Click(c, "RemoveBtn");
        EndEdit(c, "StartIndexInputField", "30000");

        Click(c, "AddBtn");
        Assert.Equal("30000", c["IDInputField"].InputField.text);
        EndEdit(c, "TextInputField", "新文本");
        // Changing the ID moves the text from 30000 to 30005, leaving 30000 empty.
        EndEdit(c, "IDInputField", "30005");
        Assert.Equal("新文本", L.GetText(30005));
        Assert.False(L.ContainsText(30000));

        // An ID that holds a text is refused and the field goes back.
        EndEdit(c, "IDInputField", "1");
        Assert.Equal("30005", c["IDInputField"].InputField.text);
        Assert.Equal("新文本", L.GetText(30005));

        Click(c, "AddBtn");
        // The next Add takes 30006, one past the highest used ID, even though 30000 is free.
        Assert.Equal("30006", c["IDInputField"].InputField.text);
        Click(c, "RemoveBtn");
        Assert.False(L.ContainsText(30006));
        Assert.Equal(1, c["TextItemlist"].ItemList.Count);

        Click(c, "SaveBtn");
        // Reset reloads from what SaveBtn wrote, so the class, its name, its single text and the
        // removal must all have been saved.
        L.Reset();
        Assert.Equal("新文本", L.GetText(30005));
        Assert.Equal(4, L.GetClassCount());
        Assert.Equal(1, L.GetClassConfigByID(3).Count);
        Assert.Equal("新类", L.GetClassConfigByID(3).Name);
        Assert.False(L.ContainsText(30006));
    }

    [Fact]
    public void EditorOpenedWithATextIDSelectsItAndOKHandsItBack()
    {
        StartGame();
        int picked = -2;
        // Opened with a text ID and a callback, the editor selects that text and shows OK; OK
        // hands the ID back and closes the panel.
        var panel = UIManager.Instance.OpenUnique(PanelEnum.EditorLocalization, ConstText.NoneText, (System.Action<int>)(id => picked = id));
        Assert.Equal(L.GetText(ConstText.NoneText), panel.Container["TextInputField"].InputField.text);
        Assert.True(panel.Container["OKBtn"].Active);
        Click(panel.Container, "OKBtn");
        Assert.Equal(ConstText.NoneText, picked);
        Assert.False(panel.isOpen);
    }

    private static void Click(TransformContainer c, string name) => c[name].Button.OnPointerClick(null);

    /// <summary>
    /// Setting InputField.text does not raise onEndEdit, so the event is invoked explicitly after
    /// the text is set.
    /// </summary>
    private static void EndEdit(TransformContainer c, string name, string text)
    {
        c[name].InputField.text = text;
        c[name].InputField.onEndEdit.Invoke(text);
    }
}
