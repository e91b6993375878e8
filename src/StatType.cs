/// <summary>
/// 统计方式类型
/// </summary>
public enum StatType
{
    /// <summary>
    /// 简单计数
    /// </summary>
    Simple,
    /// <summary>
    /// 每个作用号单独的统计
    /// </summary>
    Complex,
}
