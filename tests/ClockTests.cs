/*
 * Drives TimeModel and TimerManager with frames of a chosen length and checks game updates,
 * quarter and day events, date and duration text, time stop, and timers run with the flag true or
 * false.
 */
using UnityEngine;
using Xunit;

public class ClockTests : GameTest
{
    private static TimeModel Clock => TimeModel.Instance;

    [Fact]
    public void ClockCrossesAQuarterAndADayAndTimeStopHaltsIt()
    {
        StartGame();
        int updates = 0, quarters = 0, days = 0;
        EventDispatcher.AddListener("GameUpdate", () => updates++);
        EventDispatcher.AddListener("Time.OnQuarterChanged", () => quarters++);
        EventDispatcher.AddListener("Time.OnDayChanged", () => days++);
        // Before a game is created, frames raise no GameUpdate.
        Frames(2, 60f);
        Assert.Equal(0, updates);

        UIManager.Instance.GetUniquePanel(PanelEnum.Login).Container["StartBtn"].Button.OnPointerClick(null);
        UIManager.Instance.GetUniquePanel(PanelEnum.CreateSchool).Container["OKBtn"].Button.OnPointerClick(null);
        // A new game starts at quarter 24.
        Assert.Equal(24, Clock.TotalQuarters);
        Assert.Equal("卯时四刻", Clock.GetChineseTime());
        // Time scale 60: a real second is a game minute.
        Frames(1, 10f);
        Assert.Equal(1, updates);
        Assert.Equal(0, quarters);
        // 10 + 5 real seconds are 15 game minutes, one quarter, so the first quarter event fires
        // here.
        Frames(1, 5f);
        Assert.Equal(1, quarters);
        Assert.Equal(25, Clock.TotalQuarters);

        // A single frame of 18 game hours raises one day event and only one more quarter event.
        Frames(1, 18 * 60f);
        Assert.Equal(1, days);
        Assert.Equal(2, quarters);
        Assert.Equal(2, Clock.GameDateTime.Days);
        Assert.Equal("一年春月二日", Clock.GetShortChineseDate());
        Assert.Equal("子时五刻", Clock.GetChineseTime());

        // A frame that lands exactly on day 31 reads day 1 of the second month.
        Clock.SetGameTime(30 * 24 * 3600 - 60);
        Frames(1, 1f);
        Assert.Equal((2, 1), (Clock.GameDateTime.Months, Clock.GameDateTime.Days));

        Clock.TimeStop = 1;
        double now = Clock.NowGame;
        // With TimeStop set, NowGame stays put and GameUpdate does not fire, so the count stays at
        // the 4 from earlier frames.
        Frames(3, 60f);
        Assert.Equal(now, Clock.NowGame);
        Assert.Equal(4, updates);
    }

    [Fact]
    public void DurationsUnderADayShowNoEmptyDays()
    {
        NewGame();
        // 90 minutes shows as hours and minutes, and rounds up to 2 hours when the hour is the
        // smallest unit shown. 99 quarters is one 96-quarter day plus 3, shown without an empty
        // hour field.
        Assert.Equal("1时30分", Clock.GetDurationChineseDate(90, TimeUnit.Minute, TimeUnit.Minute));
        Assert.Equal("2时", Clock.GetDurationChineseDate(90, TimeUnit.Minute, TimeUnit.Hour));
        Assert.Equal("1天3刻", Clock.GetDurationChineseDate(99, TimeUnit.Quater, TimeUnit.Quater));
    }

    [Fact]
    public void TimersFireOnceRepeatAndPauseWithGameTime()
    {
        NewGame();
        int once = 0, repeat = 0, real = 0;
        TimerManager.Instance.NewTimer(0f, 2f, true, () => once++);
        TimerManager.Instance.NewTimer(1f, 0f, true, () => repeat++);
        TimerManager.Instance.NewTimer(1f, 0f, false, () => real++);
        Frames(1, 0.5f);
        Frames(3, 1f);
        // Over 3.5 seconds the first timer fires once and the two 1-second timers fire three times
        // each.
        Assert.Equal((1, 3, 3), (once, repeat, real));

        Clock.TimeStop = 1;
        Frames(2, 1f);
        // Stopped time pauses the two timers created with true, while the one created with false
        // keeps counting.
        Assert.Equal((1, 3, 5), (once, repeat, real));
        Clock.TimeStop = 0;
        Frames(1, 1f);
        Assert.Equal((1, 4, 6), (once, repeat, real));
    }
}
