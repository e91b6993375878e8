/// <summary>
/// Six comparison operators with display descriptions, numbered 0 to 5 from Less to NotEqual;
/// Larger means greater than.
/// </summary>
public enum CompareType
{
    [System.ComponentModel.Description("小于")]
    Less = 0,

    [System.ComponentModel.Description("小于等于")]
    LessEqual,

    [System.ComponentModel.Description("大于")]
    Larger,

    [System.ComponentModel.Description("大于等于")]
    LargerEqual,

    [System.ComponentModel.Description("等于")]
    Equal,

    [System.ComponentModel.Description("不等于")]
    NotEqual
}
