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
        Assert.Equal("缺省文本", L.GetText(-1));
        Assert.Null(L.GetText(9999));
        Assert.Null(L.Format(9999, 1));
        Assert.Equal("你打了李四一下", L.GetText(ConstText.HitMsg).ReplaceParam("ENTITY", "李四"));
        Assert.Equal("[Attacker]", L.FormatParamMap["Attacker"]);
    }

    [Fact]
    public void ChineseNumbersAndDates()
    {
        StartGame();
        Assert.Equal("五", L.GetChineseNumber(5));
        Assert.Equal("十五", L.GetChineseNumber(15));
        Assert.Equal("二十", L.GetChineseNumber(20));
        Assert.Equal("一百零五", L.GetChineseNumber(105));
        Assert.Equal("一千零一", L.GetChineseNumber(1001));
        Assert.Equal("甲子", L.GetChineseYear(1));
        Assert.Equal("甲戌", L.GetChineseYear(11));
        Assert.Equal("子", L.GetChineseHour(23));
        Assert.Equal("子", L.GetChineseHour(0));
        Assert.Equal("丑", L.GetChineseHour(1));
        Assert.Equal("无", L.GetChineseHour(24));
        Assert.Equal("初", L.GetChineseQuarter(0));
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
        Assert.Contains(data.SurNameList, s => name.StartsWith(s) && data.NameMap["0"].Contains(name.Substring(s.Length)));
        string monk = L.GenerateMonkName(1);
        Assert.StartsWith(data.MonkGenerationNameMap[1], monk);
    }
}
