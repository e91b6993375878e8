/// <summary>
/// 矿物资源属性
/// </summary>
public enum MineralProperty
{
    /// <summary>
    /// Numbered by position: Depth is 0, Stock is 1.
    /// </summary>
    Depth,  // 深度
    Stock,  // 存储量
}
