using System.ComponentModel;

/// <summary>
/// 配方的种类:
///  菜品
///  药品
///  护甲
///  杂物
///  材料
/// </summary>
public enum RecipeType
{
    [Description("菜品")]
    Cooking = 0,
    [Description("药品")]
    Dispensary = 1,
    [Description("护甲")]
    Armor = 2,
    [Description("杂物")]
    Sundry = 3,
    [Description("材料")]
    Material = 4,

    /// <summary>
    /// Count equals 5, one past Material.
    /// </summary>
    Count,

    WorkBench = Cooking,
}
