using System.ComponentModel;

public enum PrerequisiteType
{
    /// <summary>
    /// 武功限制
    /// </summary>
    [Description("武功限制")]
    MartialLimit,
    /// <summary>
    /// 武功要求
    /// </summary>
    [Description("武功要求")]
    MartialLevel,
    /// <summary>
    /// 属性要求
    /// </summary>
    [Description("属性要求")]
    Property,
    /// <summary>
    /// 天性要求
    /// </summary>
    [Description("天性要求")]
    Nature,
    /// <summary>
    /// Count equals 4, the number of prerequisite kinds above.
    /// </summary>
    Count,
    All = Count,
}
