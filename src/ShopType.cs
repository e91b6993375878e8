/*
 * Shop kinds, each with a display Description; Custom is 0 and Smith 1.
 */
using System.ComponentModel;

public enum ShopType
{
    [Description("自定义")]
    Custom = 0,
    [Description("铁匠铺")]
    Smith=1,
	/// <summary>
	/// Members from here on are numbered implicitly after Smith, so Medicine is 2 and Book 14.
	/// </summary>
	[Description("药铺")]
	Medicine,
	[Description("食材铺")]
	FoodMaterial,
	[Description("杂货铺")]
	Sundry,
    [Description("衣服店")]
    Cloth,
    [Description("当铺")]
    Pawn,
    [Description("扇子店")]
    Fan,
    [Description("食物店")]
    Food,
    [Description("茶馆")]
    Tea,
    [Description("武器店")]
    Weapon,
    [Description("盔甲店")]
    Armor,
    [Description("水果店")]
    Fruit,
    [Description("花店")]
    Flower,
    [Description("书店")]
    Book,

}
