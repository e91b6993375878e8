using System.ComponentModel;

/// <summary>
/// The values of a Modifier that a script can read or set.
/// </summary>
public enum ModifierArgType
{
    [Description("层数")]
    Stack = 0,
    [Description("持续回合")]
    Duration = 1,
    [Description("开始回合")]
    StartTurn = 2,
    [Description("缓存值")]
    CacheValue = 3,
}
