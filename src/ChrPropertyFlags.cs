/// <summary>
/// Combinable property traits with one bit each, from 1 to 32; for example, ShowUI | Negative gives
/// 17, and each trait is tested by masking.
/// </summary>
[System.Flags]
public enum ChrPropertyFlags
{
	[System.ComponentModel.Description("在UI显示")]
    ShowUI = 1,

    [System.ComponentModel.Description("复合属性")]
    ComplexStat = 1 << 1,

    [System.ComponentModel.Description("随机初始值")]
    RandomStartValue = 1 << 2,

    [System.ComponentModel.Description("最大值影响当前值")]
    ChangeWithMaxValue = 1 << 3,

    [System.ComponentModel.Description("负面属性")]
    Negative = 1 << 4,

    [System.ComponentModel.Description("玩家属性")]
    PlayerOnly = 1 << 5
}
