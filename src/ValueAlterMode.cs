using System.ComponentModel;

/// <summary>
/// How a value is changed: replaced by the given value, or increased by it.
/// </summary>
public enum ValueAlterMode
{
    [Description("设置为")]
    Set = 0,
    [Description("增加")]
    Increase = 1,
}
