/*
 * Drives the game clock. While TimeStop is 0 and PlayerTimeScale is above 0, Update advances
 * mUserData.mGameNow, the game seconds since the start, broadcasts "GameUpdate", then calls
 * UpdateTime. UpdateTime turns those seconds into a calendar of 30-day months and 4 months
 * (seasons) per year. On each new quarter-hour it refreshes date fields, season, weather records
 * and localized strings, and fires time triggers. Init stops the clock, and only LoadUserData
 * starts it; LoadGameData has to come first because a new save reads SeasonInfos. The remaining
 * methods convert between packed time numbers, quarter counts and Chinese text.
 */
using System;
using System.Text;
using UnityEngine;
using Custom;

/// <Summary>
///  与时间相关的数据
///  负责游戏时间的流动
/// </Summary>
public class TimeModel : ModelBase<TimeModel>
{
    /// <summary>
    /// Reused by GetDurationChineseDate, which clears it on each call.
    /// </summary>
    private StringBuilder mBuilder = new StringBuilder();
    private ILogService mLogService;
    /// <summary>
    /// Scratch date used only by GetShortChineseDate(int).
    /// </summary>
    private GameDateTime mTempGameDateTime = new GameDateTime();

    public TimeUserData mUserData;
    public TimeGameData mGameData;
    /// <summary>
    /// One-based count of the last day UpdateTime processed; a larger day number means the day
    /// changed.
    /// </summary>
    private int mTotalDays;
    /// <summary>
    /// Last announced season; a season record is written only when this differs from the new
    /// season.
    /// </summary>
    private int mCurrentSeason;

    /// <summary>
    /// Player speed multiplier; 0 or below pauses the clock in Update.
    /// </summary>
    public int PlayerTimeScale { get; set; }

    public double NowGame
    {
        get { return mUserData.mGameNow; }
    }

    public int TotalQuarters
    {
        get { return mUserData.TotalQuarters; }
    }

    public int TotalMinutes
    {
        get { return mUserData.TotalMinutes; }
    }

    public float DeltaTime { get; private set; }
    /// <summary>
    /// Game minutes elapsed this frame. Example: real delta 0.02, TimeScale 60 and PlayerTimeScale
    /// 2 give 0.02 × 60 / 60 × 2 = 0.04, while mGameNow gains 2.4 seconds.
    /// </summary>
    public float DeltaGameTime { get; private set; }

    public GameDateTime GameDateTime
    {
        get { return mUserData.GameDateTime; }
    }

    public int TimeScale

    {
        get { return mGameData.TimeScale; }
    }

    /// <summary>
    /// The clock runs only while this is 0.
    /// </summary>
    public int TimeStop { get; set; }

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Time";
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener("NewGameStepOne", NewGameStepOne);
        EventDispatcher.AddListener("UnloadUserData", UnloadUserData);
        TimeStop = 1;
    }

    public void LoadGameData()
    {
        // A failed load is only logged, and mGameData stays null.
        mGameData = Singleton<DataManager>.Instance.Load<TimeGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    public void LoadUserData(int index)
    {
        mUserData = Singleton<DataManager>.Instance.Load<TimeUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            // Only the hour and minute are read: a new save starts at 06:00, so mGameNow = (6 × 60
            // + 0) × 60 = 21600 seconds.
            DateTime gameCreatedTime = new DateTime(1, 1, 1, 6, 0, 0);
            mUserData = new TimeUserData()
            {
                Season = 0,
                Weather = 0,
                GameDateTime = new GameDateTime()
            };
            int hour = gameCreatedTime.Hour;
            int minute = gameCreatedTime.Minute;
            mUserData.mGameNow = (hour * 60 + minute) * 60;

            mUserData.GameDateTime.UpdateTime(mUserData.mGameNow);
            mUserData.TotalQuarters = CalcTotalQuarters(mUserData.GameDateTime);
            // Minutes are derived from quarters, 15 each.
            mUserData.TotalMinutes = mUserData.TotalQuarters * 15;
            mUserData.Years = Singleton<LocalizationManager>.Instance.GetChineseNumber(mUserData.GameDateTime.Years);
            mUserData.Months =
                Singleton<LocalizationManager>.Instance.GetText(mGameData.SeasonInfos[mUserData.Season].NameID);
            mUserData.Days = Singleton<LocalizationManager>.Instance.GetChineseNumber(mUserData.GameDateTime.Days);
            mUserData.Hours = Singleton<LocalizationManager>.Instance.GetChineseHour(mUserData.GameDateTime.Hours);
            mUserData.Quarters =
                Singleton<LocalizationManager>.Instance.GetChineseQuarter(mUserData.GameDateTime.Quarters);
        }

        // Recomputed for every load so a restored save does not re-announce its current day or
        // season.
        mTotalDays = CalcTotalDays(mUserData.GameDateTime);
        mCurrentSeason = mUserData.Season;

        // Starts the clock and resets the player speed to 1, also for loaded saves.
        TimeStop = 0;
        PlayerTimeScale = 1;
    }

    private void UnloadUserData()
    {
        TimeStop = 1;
    }

    /// <summary>
    /// Listeners of "GameUpdate" see this frame's deltas and the advanced mGameNow, but calendar
    /// fields from the previous UpdateTime, since UpdateTime runs after the broadcast.
    /// </summary>
    public void Update()
    {
        if (TimeStop == 0 && PlayerTimeScale > 0)
        {
            DeltaTime = UnityEngine.Time.deltaTime;
            DeltaGameTime = UnityEngine.Time.deltaTime * mGameData.TimeScale / 60f * PlayerTimeScale;
            mUserData.mGameNow += UnityEngine.Time.deltaTime * mGameData.TimeScale * PlayerTimeScale;

            EventDispatcher.Broadcast("GameUpdate");
            UpdateTime();
        }
    }

    public bool Running()
    {
        return TimeStop == 0 && PlayerTimeScale > 0;
    }

    /// <summary>
    /// Fires both time triggers once at new-game start, TimeEvent first, using a pooled context
    /// returned afterwards.
    /// </summary>
    private void NewGameStepOne()
    {
        Context context = ContextModel.Instance.GetContext();
        TriggerModel.Instance.TriggerEvent(CustomFunctionType.TimeEvent, context);
        TriggerModel.Instance.TriggerEvent(CustomFunctionType.TimeElapsedEvent, context);
        ContextModel.Instance.Recycle(context);
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// Per year 4 × 30 × 4 × 24 = 11520 quarters, per month 2880, per day 96. Year, month or day 0
    /// and hour 24 fall back to the current date's field, and quarters 4–7, as UpdateTime writes
    /// for even hours, are reduced by 4. Example: year 1, month 2, day 3, hour 6, quarter 1 gives
    /// 2880 + 192 + 24 + 1 = 3097.
    /// </summary>
    public int CalcTotalQuarters(GameDateTime gameDateTime)
    {
        return 0 + ((gameDateTime.Years == 0 ? mUserData.GameDateTime.Years : gameDateTime.Years) - 1) * 4 * 30 * 4 * 24
                 + ((gameDateTime.Months == 0 ? mUserData.GameDateTime.Months : gameDateTime.Months) - 1) * 30 * 4 * 24
                 + ((gameDateTime.Days == 0 ? mUserData.GameDateTime.Days : gameDateTime.Days) - 1) * 4 * 3 * 8
                 + (gameDateTime.Hours == 24 ? mUserData.GameDateTime.Hours : gameDateTime.Hours) * 4
                 + (gameDateTime.Quarters > 3 ? gameDateTime.Quarters - 4 : gameDateTime.Quarters);
    }

    public int CalcTotalQuarters(int years, int months, int days, int hours, int quarters)
    {
        return 0 + ((years == 0 ? mUserData.GameDateTime.Years : years) - 1) * 4 * 30 * 4 * 24
               + ((months == 0 ? mUserData.GameDateTime.Months : months) - 1) * 30 * 4 * 24
               + ((days == 0 ? mUserData.GameDateTime.Days : days) - 1) * 4 * 3 * 8
               + (hours == 24 ? mUserData.GameDateTime.Hours : hours) * 4
               + (quarters > 3 ? quarters - 4 : quarters);
    }

    /// <summary>
    /// Decodes a packed number years × 1000000 + months × 100000 + days × 1000 + hours × 10 +
    /// quarters. Example: 1203061 gives year 1, month 2, day 3, hour 6, quarter 1.
    /// </summary>
    public int CalcTotalQuarters(int timeNumber)
    {
        int years = timeNumber / (1000 * 1000);
        timeNumber = timeNumber % (1000 * 1000);
        int months = timeNumber / (100 * 1000);
        timeNumber = timeNumber % (100 * 1000);
        int days = timeNumber / 1000;
        timeNumber = timeNumber % 1000;
        int hours = timeNumber / 10;
        int quarters = timeNumber % 10;
        return CalcTotalQuarters(years, months, days, hours, quarters);
    }

    /// <summary>
    /// One-based day count with 120 days per year and 30 per month, matching UpdateTime's
    /// (int)TotalDays + 1. Example: year 1, month 2, day 3 gives 30 + 3 = 33.
    /// </summary>
    public int CalcTotalDays(GameDateTime gameDateTime)
    {
        return 0 + ((gameDateTime.Years == 0 ? mUserData.GameDateTime.Years : gameDateTime.Years) - 1) * 4 * 3 * 10
               + ((gameDateTime.Months == 0 ? mUserData.GameDateTime.Months : gameDateTime.Months) - 1) * 3 * 10
               + (gameDateTime.Days == 0 ? mUserData.GameDateTime.Days : gameDateTime.Days);
    }

    public GameDateTime ConvertToGameDateTime(int number)
    {
        // Same decoding as CalcTotalQuarters(int), without the zero fallbacks.
        GameDateTime gameDateTime = new GameDateTime();
        gameDateTime.Years = number / (1000 * 1000);
        number = number % (1000 * 1000);
        gameDateTime.Months = number / (100 * 1000);
        number = number % (100 * 1000);
        gameDateTime.Days = number / 1000;
        number = number % 1000;
        gameDateTime.Hours = number / 10;
        gameDateTime.Quarters = number % 10;
        return gameDateTime;
    }

    public void SetGameTime(double seconds)
    {
        mUserData.mGameNow = seconds;
    }

    /// <summary>
    /// Converts the duration to seconds; Second and other units pass through unchanged. Each larger
    /// component is truncated and shown only when at least 1. The target unit's component is
    /// rounded up and ends the text. Example: 90 minutes with target Quater is 5400 s, giving "1时"
    /// and then ceil(1800 / 900) = 2, so "1时2刻".
    /// </summary>
    public string GetDurationChineseDate(int duration, TimeUnit durationUnit, TimeUnit targetUnit)
    {
        if (durationUnit == TimeUnit.Minute)
        {
            duration = duration * 60;
        }
        else if (durationUnit == TimeUnit.Quater)
        {
            duration = duration * 15 * 60;
        }
        else if (durationUnit == TimeUnit.Hour)
        {
            duration = duration * 3600;
        }
        else if (durationUnit == TimeUnit.Day)
        {
            duration = duration * 3600 * 24;
        }


        mBuilder.Clear();
        float day = (float)duration / 3600f / 24f;
        if (targetUnit == TimeUnit.Day)
        {
            mBuilder.Append(Mathf.CeilToInt(day));
            mBuilder.Append("天");
            return mBuilder.ToString();
        }
        else
        {
            if (day >= 1)
            {
                mBuilder.Append((int)day);
                mBuilder.Append("天");
            }
        }

        // Only the remainder below one day is carried into the hour step.
        duration = duration % (3600 * 24);
        float hour = (float)duration / 3600f;
        if (targetUnit == TimeUnit.Hour)
        {
            mBuilder.Append(Mathf.CeilToInt(hour));
            mBuilder.Append("时");
            return mBuilder.ToString();
        }
        else
        {
            if (hour >= 1)
            {
                mBuilder.Append((int)hour);
                mBuilder.Append("时");
            }
        }

        duration = duration % 3600;
        if (targetUnit == TimeUnit.Quater)
        {
            mBuilder.Append(Mathf.CeilToInt((float)duration / 900f));
            mBuilder.Append("刻");
            return mBuilder.ToString();
        }

        // Minutes come from the remainder after whole hours; with any other target, minutes, even
        // "0分", and seconds are always appended.
        float minute = (float)duration / 60f;
        if (targetUnit == TimeUnit.Minute)
        {
            mBuilder.Append(Mathf.CeilToInt(minute));
            mBuilder.Append("分");
            return mBuilder.ToString();
        }
        else
        {
            mBuilder.Append((int)minute);
            mBuilder.Append("分");
        }

        mBuilder.Append(duration % 60);
        mBuilder.Append("秒");
        return mBuilder.ToString();
    }

    /// <summary>
    /// Divisors run 10^6, 10^5, 10^3, 10^1, 10^0, splitting the same packed format into year,
    /// month, day, hour and quarter. Month 0 shows "零"; otherwise month m shows the name of season
    /// m − 1.
    /// </summary>
    public string GetChineseDate(int number)
    {
        int[] arr = new int[5];
        int t = (int)Math.Pow(10, 6);

        for (int i = 0; i < 5; i++)
        {
            arr[i] = number / t;
            number = number % t;
            if (i == 3 || i == 0)
            {
                t = t / 10;
            }
            else
            {
                t = t / 100;
            }
        }

        string season = "零";
        if (arr[1] != 0)
        {
            season = Singleton<LocalizationManager>.Instance.GetText(mGameData.SeasonInfos[arr[1] - 1].NameID);
        }

        string dateTime = string.Format(
            Singleton<LocalizationManager>.Instance.GetText(ConstText.ChineseTimeWithoutColor),
            Singleton<LocalizationManager>.Instance.GetChineseNumber(arr[0]),
            season,
            Singleton<LocalizationManager>.Instance.GetChineseNumber(arr[2]),
            Singleton<LocalizationManager>.Instance.GetChineseHour(arr[3]),
            Singleton<LocalizationManager>.Instance.GetChineseQuarter(arr[4]));

        return dateTime;
    }

    // 每15分钟触发1次
    public void UpdateTime()
    {
        // One second is 10^7 ticks. Work happens only when the total quarter count changes, so
        // once per 15 game minutes; several quarters crossed in one large step are handled once.
        TimeSpan timeSpan = new TimeSpan((long) (mUserData.mGameNow * 10 * 1000 * 1000));
        mUserData.TotalMinutes = (int) timeSpan.TotalMinutes;

        // Quarters are 0–3 in odd hours and 4–7 in even hours. Example: 07:30 gives 2, while 08:30
        // gives 6.
        int quarters = timeSpan.Hours % 2 == 1 ? timeSpan.Minutes / 15 : timeSpan.Minutes / 15 + 4;
        int totalQuarters = mUserData.TotalMinutes / 15;

        if (mUserData.TotalQuarters != totalQuarters)
        {
            mUserData.TotalQuarters = totalQuarters;
            mUserData.GameDateTime.Hours = timeSpan.Hours;
            // Day, month and year count from 1: exactly 30.0 days is day 1 of month 2.
            mUserData.GameDateTime.Days = (int) (timeSpan.TotalDays % 30) + 1;
            mUserData.GameDateTime.Months = (int) (timeSpan.TotalDays / 30 % 4) + 1;
            mUserData.GameDateTime.Years = (int) (timeSpan.TotalDays / 120) + 1;
            mUserData.GameDateTime.Quarters = quarters;
            bool isDayChanged = false;
            // A new day maps month 1–4 to season 0–3 and rolls the day's weather.
            if ((int) timeSpan.TotalDays + 1 > mTotalDays)
            {
                isDayChanged = true;
                mTotalDays = (int) timeSpan.TotalDays + 1;
                switch (mUserData.GameDateTime.Months)
                {
                    case 1:
                        mUserData.Season = 0;
                        break;
                    case 2:
                        mUserData.Season = 1;
                        break;
                    case 3:
                        mUserData.Season = 2;
                        break;
                    case 4:
                        mUserData.Season = 3;
                        break;
                }

                if (mCurrentSeason != mUserData.Season)
                {
                    mCurrentSeason = mUserData.Season;
                    string desc = Singleton<LocalizationManager>.Instance.GetText(
                        mGameData.SeasonInfos[mCurrentSeason].DescID);
                    RecordModel.Instance.AddRecord(RecordType.Weather, desc);
                }

                mUserData.Weather = mGameData.SeasonInfos[mCurrentSeason].ContainWeathers.GetRandomValue();
                // Weather index 1 also adds the RainyTip record.
                if (mUserData.Weather == 1)
                {
                    string rainyDesc = Singleton<LocalizationManager>.Instance.GetText(ConstText.RainyTip);
                    RecordModel.Instance.AddRecord(RecordType.Weather, rainyDesc);
                }
            }

            // In the first quarter of every third hour, the weather text is picked by weather,
            // season and hour / 3, giving slots 0–7 across a day.
            if (quarters == 0 || quarters == 4)
            {
                if (timeSpan.Hours % 3 == 0)
                {
                    int descID = mGameData.WeatherInfos[mUserData.Weather].DescIDs[mUserData.Season][timeSpan.Hours / 3];
                    string weatherDesc = Singleton<LocalizationManager>.Instance.GetText(descID);
                    RecordModel.Instance.AddRecord(RecordType.Weather, weatherDesc);
                }
            }


            // Month text comes from the season name, so months and seasons share names.
            mUserData.Years = Singleton<LocalizationManager>.Instance.GetChineseNumber(mUserData.GameDateTime.Years);
            mUserData.Months = Singleton<LocalizationManager>.Instance.GetText(
                mGameData.SeasonInfos[mCurrentSeason].NameID);
            mUserData.Days = Singleton<LocalizationManager>.Instance.GetChineseNumber(mUserData.GameDateTime.Days);
            mUserData.Hours = Singleton<LocalizationManager>.Instance.GetChineseHour(mUserData.GameDateTime.Hours);
            mUserData.Quarters = Singleton<LocalizationManager>.Instance.GetChineseQuarter(quarters);

            EventDispatcher.Broadcast("Main.UpdateTime");

            if (isDayChanged == true)
            {
                EventDispatcher.Broadcast("Time.OnDayChanged");
            }

            // Both time triggers fire on every quarter change, in the order opposite to
            // NewGameStepOne.
            Context context = ContextModel.Instance.GetContext();
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.TimeElapsedEvent, context);
            TriggerModel.Instance.TriggerEvent(CustomFunctionType.TimeEvent, context);
            ContextModel.Instance.Recycle(context);

            EventDispatcher.Broadcast("Time.OnQuarterChanged");
        }
    }

    public string GetShortChineseDate()
    {
        StringBuilder sb = Util.GetStringBuilder();
        sb.AppendFormat(Singleton<LocalizationManager>.Instance.GetText(ConstText.ShortChineseDate),
            mUserData.Years, mUserData.Months, mUserData.Days);
        string result = sb.ToString();
        Util.RecycleStringBuiler(sb);
        return result;
    }

    public string GetShortChineseDate(int totalQuarters)
    {
        // Quarters become seconds at 900 each; months are one-based, so SeasonInfos is indexed
        // with Months − 1.
        mTempGameDateTime.UpdateTime(totalQuarters * 15 * 60);
        string years = Singleton<LocalizationManager>.Instance.GetChineseNumber(mTempGameDateTime.Years);
        string months =
            Singleton<LocalizationManager>.Instance.GetText(mGameData.SeasonInfos[mTempGameDateTime.Months - 1].NameID);
        string days = Singleton<LocalizationManager>.Instance.GetChineseNumber(mTempGameDateTime.Days);
        
        StringBuilder sb = Util.GetStringBuilder();
        sb.AppendFormat(Singleton<LocalizationManager>.Instance.GetText(ConstText.ShortChineseDate), years, months, days);
        string result = sb.ToString();
        Util.RecycleStringBuiler(sb);
        return result;
    }

    public string GetChineseTime()
    {
        StringBuilder sb = Util.GetStringBuilder();
        sb.AppendFormat(Singleton<LocalizationManager>.Instance.GetText(ConstText.TimeFormat), mUserData.Hours,
            mUserData.Quarters);
        string result = sb.ToString();
        Util.RecycleStringBuiler(sb);
        return result;
    }

    /// <param name="period">游戏内时间</param>
    public double GetTargetGameTime(double period, TimeUnit unit)
    {
        double targetTime = 0;
        switch (unit)
        {
            case TimeUnit.Second:
                targetTime = NowGame + period;
                break;
            case TimeUnit.Minute:
                targetTime = NowGame + period * 60;
                break;
            case TimeUnit.Hour:
                targetTime = NowGame + period * 60 * 60;
                break;
            case TimeUnit.Day:
                targetTime = NowGame + period * 24 * 60 * 60;
                break;
        }

        return targetTime;
    }

    /// <summary>
    /// Converts through seconds, treating unlisted units as seconds. Example: 3 hours to Quater is
    /// 10800 / 900 = 12.
    /// </summary>
    public double ConvertTimePeriod(int timePeriod, TimeUnit srcUnit, TimeUnit targetUnit)
    {
        double srcTime = 0;
        switch (srcUnit)
        {
            case TimeUnit.Minute:
                srcTime = timePeriod * 60;
                break;
            case TimeUnit.Quater:
                srcTime = timePeriod * 15 * 60;
                break;
            case TimeUnit.Hour:
                srcTime = timePeriod * 60 * 60;
                break;
            case TimeUnit.Day:
                srcTime = timePeriod * 60 * 60 * 24;
                break;
            default:
                srcTime = timePeriod;
                break;
        }

        double targetTime = 0;
        switch (targetUnit)
        {
            case TimeUnit.Minute:
                targetTime = (double) srcTime / 60;
                break;
            case TimeUnit.Quater:
                targetTime = (double) srcTime / 15 / 60;
                break;
            case TimeUnit.Hour:
                targetTime = (double) srcTime / 60 / 60;
                break;
            case TimeUnit.Day:
                targetTime = (double) srcTime / 60 / 60 / 24;
                break;
            default:
                targetTime = srcTime;
                break;
        }

        return targetTime;
    }

    public string GetWeatherText()
    {
        // Weather index from the current save selects the localized weather name.
        WeatherInfo weatherInfo = mGameData.WeatherInfos[mUserData.Weather];
        return Singleton<LocalizationManager>.Instance.GetText(weatherInfo.NameID);
    }
    
    /// <summary>
    /// Returns true once the start time plus cost is at or before now.
    /// </summary>
    public bool CheckFinished(CountdownData data)
    {
        // Example: StartTime 1000 and TimeCost 500 count as finished once NowGame reaches 1500.
        if (data.StartTime + data.TimeCost <= NowGame)
        {
            return true;
        }

        return false;
    }
}
