/*
 * Numbers each character stat and property. Up to DamageReduce and DamageReturn, the values carry
 * Chinese display labels in Description attributes, and Count closes the list as its size.
 */
using System.ComponentModel;

/// <summary>
/// A character's stats and properties, as the stat rules, modifiers and editors index them.
/// </summary>
public enum CharacterPropertyType
{
	/// <summary>
	/// Only values 0 through 31 have a Description; from LvLi onward there is none, so any code
	/// that reads the attribute has to handle its absence.
	/// </summary>
	[Description("生命")]
	HP = 0,
	[Description("内力")]
	MP = 1,
	[Description("体力")]
	Stamina = 2,
	[Description("精力")]
	Energy = 3,
	[Description("饱食")]
	Hunger = 4,
	[Description("心情")]
	Mood = 5,
	[Description("好感")]
	Favor = 6,
	[Description("熟悉")]
	Familiarity = 7,
	[Description("道德")]
	Moral = 8,
	[Description("悟性")]
	WuXing = 9,
	[Description("容貌")]
	Appearance = 10,
	[Description("包容")]
	Inclusiveness = 11,
	[Description("谈兴")]
	TalkIntrest = 12,
	[Description("经验")]
	Experience = 13,
	[Description("所需声望")]
	RequiredPrestige = 14,
	[Description("攻击")]
	Atk = 15,
	[Description("防御")]
	Def = 16,
	[Description("内功攻击")]
	ForceAtk = 17,
	[Description("内功防御")]
	ForceDef = 18,
	[Description("破气")]
	ForcePenetration = 19,
	[Description("御气")]
	ForceResistance = 20,
	[Description("身法")]
	ShenFa = 21,
	[Description("攻速")]
	AtkSpeed = 22,
	[Description("命中")]
	HitChance = 23,
	[Description("闪避")]
	DodgeChance = 24,
	[Description("招架")]
	ParryChance = 25,
	[Description("破招")]
	PoZhao = 26,
	[Description("暴击")]
	CritHitChance = 27,
	[Description("暴击伤害")]
	CritHitDamage = 28,
	[Description("抗暴")]
	AntiCriHitChance = 29,
	[Description("减伤")]
	DamageReduce = 30,
	[Description("反伤")]
	DamageReturn = 31,
	/// <summary>
	/// The values are set explicitly and in order, so each number stays the same if an entry is
	/// moved within the source.
	/// </summary>
	LvLi = 32,
	GenGu = 33,
	Eloquence = 34,
	ChaseChance = 35,
	FistDamage = 36,
	SwordDamage = 37,
	BladeDamage = 38,
	StaffDamage = 39,
	HiddenDamage = 40,
	HPRecover = 41,
	MPRecover = 42,
	StaminaRecover = 43,
	StaminaReduce = 44,
	HungerReduce = 45,
	WorkEfficiency = 46,
	ForceEfficiency = 47,
	DodgeEfficiency = 48,
	ParryEfficiency = 49,
	FistEfficiency = 50,
	SwordEfficiency = 51,
	BladeEfficiency = 52,
	StaffEfficiency = 53,
	HiddenEfficiency = 54,
	MaxLoad = 55,
	Lucky = 56,
	CompeteIntrest = 57,
	MineIntrest = 58,
	FarmIntrest = 59,
	MedicineIntrest = 60,
	SmithingIntrest = 61,
	CookingIntrest = 62,
	ExploreIntrest = 63,
	/// <summary>
	/// Count is not a stat. It is the number of entries before it (64), which makes it usable as an
	/// array size or a loop bound.
	/// </summary>
	Count = 64,
}
