using System.Collections.Generic;
using UnityEngine;

public class GameDateTime
{
    public int Years;
    public int Months; //一个月等于30天
    public int Days;
    public int Hours;
    public int Quarters; //一个季度15分钟

    /// <summary>
    /// Splits elapsed seconds into calendar fields: 30-day months, 4 months per year, 120 days per
    /// year.
    /// </summary>
    public void UpdateTime(double seconds)
    {
        // One TimeSpan tick is 100 ns, so seconds × 1E7 gives ticks.
        System.TimeSpan time = new System.TimeSpan((long)(seconds * 1E7));
        // Quarters 0–3 on odd hours and 4–7 on even hours; at 1:30 the value is 2, and at 2:30 it
        // is 6.
        this.Quarters = time.Hours % 2 == 1 ? time.Minutes / 15 : (time.Minutes / 15) + 4;
        this.Hours = time.Hours;
        // Days, Months and Years count from 1: 45.5 days gives day 16 of month 2, and an exact
        // 30-day boundary is day 1 of the next month.
        this.Days = (int)(time.TotalDays % 30) + 1;
        this.Months = (int)(time.TotalDays / 30 % 4) + 1;
        // 130 days gives year 2.
        this.Years = (int)(time.TotalDays / 120) + 1;
    }
}


public class SeasonInfo
{
    public int NameID;
    public int DescID;
    public List<int> ContainWeathers; //拥有的天气
}

public class WeatherInfo
{
    public int NameID;
    /// <summary>
    /// Keys are generation probabilities; the values are localization IDs.
    /// </summary>
    public Dictionary<int, List<int>> DescIDs;  //生成概率，对应本地化ID
}

public class TimeUserData
{
    public double mGameNow;     //当前时间(单位为秒)
    public int TotalQuarters;   //所有季度 
    public int TotalMinutes;    //所有分钟
    public int Season;          //当前季节，0为春天
    public int Weather;         //当前天气        
    public GameDateTime GameDateTime;
    
    public string Years;
    public string Months;
    public string Days;
    public string Hours;
    public string Quarters;
}

public class TimeGameData
{
    public int TimeScale;
    public List<SeasonInfo> SeasonInfos;
    public List<WeatherInfo> WeatherInfos;

}
