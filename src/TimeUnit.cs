/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum TimeUnit
{
    /// <summary>
    /// Stored by number: Second 0 to Day 4, with Count 5.
    /// </summary>
    Second, // 秒
    Minute, // 分钟
    Quater, // 刻
    Hour, // 小时
    Day, // 天
    
    Count
}
