/// <summary>
/// Two kinds of character setting, Family and Experience, with Count equal to 2.
/// </summary>
public enum ChrSettingType
{
    [System.ComponentModel.Description("人物出身")]
    Family = 0,

    [System.ComponentModel.Description("江湖经历")]
    Experience,

    Count
}
