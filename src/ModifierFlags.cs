using System.ComponentModel;

/// <summary>
/// Single-bit values that combine: Stackable 2, IsBuff 4, RemoveAfterCombat 16, NotUnique 32.
/// </summary>
public enum ModifierFlags
{
    /// <summary>
    /// 可堆叠
    /// </summary>
    [Description("可堆叠")]
    Stackable        = 1 << 1,
    /// <summary>
    /// 是Buff
    /// </summary>
    [Description("BUFF")]
    IsBuff           = 1 << 2,
    /// <summary>
    /// 战斗结束移除
    /// </summary>
    [Description("战斗结束移除")]
    RemoveAfterCombat      = 1 << 4,
    /// <summary>
    /// 不唯一（可重复）
    /// </summary>
    [Description("不唯一")]
    NotUnique        = 1 << 5,
}
