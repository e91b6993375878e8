// 注意 不要更改顺序
public enum Season 
{
    /// <summary>
    /// Declaration order fixes the values, from Spring 0 to Winter 3; keep this order.
    /// </summary>
    Spring,
    Summer,
    Autumn,
    Winter
}
