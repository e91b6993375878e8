/// <summary>
/// Declares no schedule kinds; Count is set to 0.
/// </summary>
public enum ScheduleType
{
    Count = 0,
}
