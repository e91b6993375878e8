/*
 * Shared enums and small value structs used across the game's systems: arithmetic operators,
 * bounties, attacks, character properties and classes, backpack filters, character points, battle
 * actions, teams, animations, results and damage, and buildings. It holds only declarations, with
 * no logic. Many enums end in a Count member. Because their values start at 0 and rise by one,
 * Count equals the number of real members before it. Some enums add aliases such as Max or All
 * with that same value, and Description attributes carry display text for members.
 */
using System;
using UnityEngine;

#region Common Library

/// <summary>
/// 数值增幅方式
/// </summary>
public enum ArithmeticOperator
{
    #region 四则运算
    /// <summary>
    /// 加
    /// </summary>
    [System.ComponentModel.Description("+")]
    Plus,
    /// <summary>
    /// 减
    /// </summary>
    [System.ComponentModel.Description("-")]
    Minus,
    /// <summary>
    /// 乘
    /// </summary>
    [System.ComponentModel.Description("×")]
    Times,
    /// <summary>
    /// 除
    /// </summary>
    [System.ComponentModel.Description("÷")]
    Division,
    #endregion
}

/// <summary>
/// Condition is 0, Action 1 and All 2; All is a value of its own, not a combination of the other
/// two.
/// </summary>
public enum AddibleType
{
    Condition,
    Action,
    All
}

#endregion

#region GameConfig

#region OtherData

public enum BountyType
{
    Arrest,
    Collect,
    /// <summary>
    /// Count is 2, one past Arrest and Collect, so new bounty types belong before it.
    /// </summary>
    Count
}
/// <summary>
/// Three independent integer amounts; a default instance holds zero in each.
/// </summary>
public struct BountyReward
{
    public int Contribution;
    public int Prestige;
    public int Money;
}
#endregion
#endregion

#region AttackData

/// <summary>
/// 攻击类型
/// </summary>
public enum AttackType
{
    //刀剑拳法气
    Slash,       //劈砍
    Stab,        //刺击
    BendBow,     //搭弓
    Punch,       //拳击
    /// <summary>
    /// Count is 4; an attack kind added after it would leave Count below the real number of kinds.
    /// </summary>
    Count,
}
#endregion

#region Character

#region Data

/// <summary>
/// 角色属性的排序，编辑器属性界面显示/游戏面板顺序
/// 以及ItemEffectHelper中用到的属性类型
/// </summary>
public enum CharacterPropertySort
{
    /// <summary>
    /// Values follow declaration order from 0, so inserting a property in the middle shifts every
    /// later value and changes what any stored number or index refers to.
    /// </summary>
    LvLi,
    ShenFa,
    GenGu,
    WuXing,
    Appearance,
    Eloquence,
    Atk,
    ForceAtk,
    Def,
    ForceDef,
    AtkSpeed,
    HitChance,
    PoZhao,
    ForcePenetration,
    DodgeChance,
    ParryChance,
    ForceResistance,
    CritHitChance,
    CritHitDamage,
    ChaseChance,
    AntiCriHitChance,
    DamageReduce,
    DamageReturn,
    Experience,
    FistDamage,
    SwordDamage,
    BladeDamage,
    StaffDamage,
    HiddenDamage,
    HP,
    MP,
    HPRecover,
    MPRecover,
    Stamina,
    StaminaRecover,
    StaminaReduce,
    Hunger,
    HungerReduce,
    Mood,
    Moral,
    WorkEfficiency,
    ForceEfficiency,
    DodgeEfficiency,
    ParryEfficiency,
    FistEfficiency,
    SwordEfficiency,
    BladeEfficiency,
    StaffEfficiency,
    HiddenEfficiency,
    MaxLoad,
    Lucky,
    TalkIntrest,
    CompeteIntrest,
    MineIntrest,
    FarmIntrest,
    MedicineIntrest,
    SmithingIntrest,
    CookingIntrest,
    ExploreIntrest,
    Energy,//战意
    Favor,//爱慕值
    Inclusiveness,
    Familiarity,
    RequiredPrestige,
    /// <summary>
    /// Count is 64, the number of properties above it.
    /// </summary>
    Count
}

/// <summary>
/// 角色职业
/// </summary>
public enum CharacterClass
{
    /// <summary>
    /// Default is 0, so an unassigned CharacterClass field reads as Default; Count is 5 and
    /// includes it.
    /// </summary>
    [System.ComponentModel.Description("默认")]Default,
    [System.ComponentModel.Description("僧人")]Bonze,
    [System.ComponentModel.Description("道士")]Taoist,
    [System.ComponentModel.Description("武者")]Warrior,
    [System.ComponentModel.Description("学者")]Scholar,
    Count
}
#endregion

#region State

public struct CharacterHPStatusInfo
{
    public int HPPercent;
    public int DescID;
}

#endregion
#endregion
#region Backpack

/// <summary>
/// 物品栏过滤类型
/// </summary>
public enum BackpackItemFilterType
{
    /// <summary>
    /// Values are written out, so they stay fixed if lines move; Count (7) counts All as one of the
    /// filters.
    /// </summary>
    All = 0,        //全部
    Produce = 1,        //材料
    Equipment = 2,        //装备
    Medicine = 3,        //药品
    Food = 4,        //食物
    Martial = 5,        //功法技能
    Other = 6,        //其他
    Count = 7,       //计数
}


#endregion

#region CharacterPoint

/// <summary>
/// 点数所对应的属性类型
/// </summary>
public enum CharacterPointType
{
    Attribute,         //属性点
    Skill,             //技能点
    Martial,           //功法点
}
/// <summary>
/// Min and Max are plain fields; nothing here keeps Amount between them.
/// </summary>
public struct CharacterPointInfo
{
    public int Amount;
    public int Min;
    public int Max;
}

#endregion

#region Battle

/// <summary>
/// 战斗类型
/// </summary>
public enum BattleType
{
    Kill,
    Compete,
    Invade,
    Count
}

#region BattleActionType

/// <summary>
/// 战斗行为类型
/// </summary>
public enum BattleActionType
{
    #region 技艺
    /// <summary>
    /// Attack is pinned to 0 and the rest follow in order: Martial 1, CommonAction 2, CounterAttack
    /// 3. The regions only group lines and do not affect values.
    /// </summary>
    [System.ComponentModel.Description("普攻")]Attack=0,
    [System.ComponentModel.Description("技能")]Martial,
    #endregion

    #region 生活
    [System.ComponentModel.Description("通用")]CommonAction,
    #endregion

    #region 反击
    [System.ComponentModel.Description("反击")]CounterAttack,
    #endregion
}
public enum BattleTeam
{
    /// <summary>
    /// TEAM_PLAYER is 0 and TEAM_ENEMY 1, so Count (2) equals the number of teams.
    /// </summary>
    [System.ComponentModel.Description("玩家队伍")]TEAM_PLAYER,
    [System.ComponentModel.Description("敌人队伍")]TEAM_ENEMY,
    Count
}
public enum BattleEntityState
{
    Idle,   //idle
    Forward,//攻击时的前冲
    Leave,  //攻击完毕后的后撤
    Moves,  //闪避
    Hurt,   //受伤
    Dodge,  //闪避
    Parry,  //招架
    Fall,   //倒地

    /// <summary>
    /// Count is 8 and covers every state above it.
    /// </summary>
    Count
}
public enum AvatarAnimType
{
    [System.ComponentModel.Description("空闲")]Idle,
    [System.ComponentModel.Description("前进")]Forward,
    [System.ComponentModel.Description("后退")]Leave,
    [System.ComponentModel.Description("闪避")]Dodge,
    [System.ComponentModel.Description("招架")]Parry,
    [System.ComponentModel.Description("倒下")]Fall,
    [System.ComponentModel.Description("受伤_上")]Hurt_Up,
    [System.ComponentModel.Description("受伤_中")]Hurt_Middle,
    [System.ComponentModel.Description("受伤_下")]Hurt_Down,
    /// <summary>
    /// Count, Max and All all equal 9, one past Hurt_Down. Standby follows All and so takes 10,
    /// outside the range 0 to Count - 1 that a loop bounded by Count covers.
    /// </summary>
    Count,
    Max = Count,
    All = Count,
    Standby,
}
/// <summary>
/// 目标筛选类型
/// </summary>
public enum BattleActionTargetType
{
    [System.ComponentModel.Description("指定敌人")] SpecificEnemy,
    /// <summary>
    /// OneEnemy is another name for SpecificEnemy (0). AllEnemy continues from it as 1, so Count
    /// and All are both 5.
    /// </summary>
    OneEnemy = SpecificEnemy,
    [System.ComponentModel.Description("全体敌人")] AllEnemy,
    [System.ComponentModel.Description("自身")] Self,
    [System.ComponentModel.Description("指定队友")] Teammate,
    [System.ComponentModel.Description("全体队友")] AllTeammate,
    Count,
    All = Count,
}
/// <summary>
/// 战斗胜负/其他条件类型
/// </summary>
public enum BattleResult
{
    /// <summary>
    /// No Count member here; PlayerWin is 0 and therefore the default.
    /// </summary>
    PlayerWin,
    PlayerLose,
    PlayerSurrender,//玩家投降
    PlayerEscape,//玩家逃离
}

public enum AvatarAnimProperty
{
    /// <summary>
    /// Explicit 0 and 1, with Count and Max both 2.
    /// </summary>
    PreAtkDuration = 0,
    PostAtkDuration = 1,
    Count,
    Max = Count,
}
/// <summary>
/// 行动方式结果
/// </summary>
public enum BattleActionResult
{
    /// <summary>
    /// Each result is its own bit, so several can be held in one value. For example, Hit | Critical
    /// is 2 | 64 = 66, and (r &amp; Parry) != 0 tests one of them. None (0) means no bit is set.
    /// </summary>
    None = 0,
    [System.ComponentModel.Description("闪避")]Dodge    = 1 << 0,
    [System.ComponentModel.Description("精准")]Hit      = 1 << 1,
    [System.ComponentModel.Description("破招")]PoZhao   = 1 << 2,
    [System.ComponentModel.Description("招架")]Parry    = 1 << 3,
    [System.ComponentModel.Description("破气")]ForceEffect = 1 << 4,
    [System.ComponentModel.Description("御气")]ForceResist = 1 << 5,
    [System.ComponentModel.Description("暴击")]Critical = 1 << 6,
}

#endregion

#region BattleMainUI
public enum BattleEffectType
{
	Anim,	//动画
	Audio,	//声音
	/// <summary>
	/// Count and Max are both 2.
	/// </summary>
	Count,    //计数
	Max = Count,
}
/// <summary>
/// 攻击效果类型
/// </summary>
public enum AttackEffectType
{
	[System.ComponentModel.Description("气血伤害")]HPDamage,
	[System.ComponentModel.Description("减少内力")]ReduceMP,
	[System.ComponentModel.Description("附加Modifier")]AddModifier,
	[System.ComponentModel.Description("触发连招")]Combo,
	[System.ComponentModel.Description("缴械")]Disarm,
	[System.ComponentModel.Description("获得Modifier")]AddSelfModifier,
    /// <summary>
    /// Count is 6.
    /// </summary>
    Count
}



/// <summary>
/// 技能效果释放位置
/// </summary>
public enum BattleCastPosition
{
	[System.ComponentModel.Description("目标")]Target,		//目标身上
	[System.ComponentModel.Description("释放者")]Caster,		//施法者身上
    [System.ComponentModel.Description("敌人全体")]AllEnemies,//敌人全体
    [System.ComponentModel.Description("队友全体")]AllTeammate,
    /// <summary>
    /// Count and All are both 4, one past AllTeammate.
    /// </summary>
    Count,           //计数
    All = Count,
}
#endregion

#region BattleState
/// <summary>
/// 伤害类型
/// </summary>
public enum BattleDamageType
{
	[System.ComponentModel.Description("外功伤害")]WaiGong,
	[System.ComponentModel.Description("内功伤害")]NeiGong,
    [System.ComponentModel.Description("特殊伤害")]Special,
    [System.ComponentModel.Description("反伤")]Return,
    [System.ComponentModel.Description("反震")]Fanzhen,
    /// <summary>
    /// Count is 5.
    /// </summary>
    Count,
}
#endregion
#endregion

#region BuildingData

public enum BuildingType
{
	Farm,		//农场
	Stope,		//采场
	Smithy,		//铁匠铺
	ClassRoom,	//学堂
	TrainingRoom,//练武室
	EscortAgency,//镖局
	Dispensary,	//药房
	MainHall,	//忠义堂
	House,		//房屋
	Storage,	//储藏室
	Kitchen,	//厨房
	Clinic,		//诊所
	Stable,		//马棚
	Gate,		//头门
	QuietRoom,	//静室
	Forest,		//林地
	Ranch,		//牧场
	TailorRoom,	//裁缝铺
	HandworkRoom,//手工室
	Workshop,	//工坊/作坊
    /// <summary>
    /// Count is 20, one past Workshop (19).
    /// </summary>
    Count,      //计数
}
/// <summary>
/// 门坊分类
/// </summary>
public enum BuildingCategory
{
    Main,       //要塞
    Living,     //居住
    Production, //生产
    Martial,    //武学
    Other,      //其他建筑
    /// <summary>
    /// Count is 5.
    /// </summary>
    Count,      //计数               
}

#region BuildingDataDefine
/// <summary>
/// 每个建筑单位所拥有的属性
/// </summary>
public enum BuildingProperty
{
    [System.ComponentModel.Description("舒适度")]Comfort,       //舒适度
    [System.ComponentModel.Description("美观度")]Beauty,        //美观度
    [System.ComponentModel.Description("播种速度")]SeedSpeed,    //播种速度
    [System.ComponentModel.Description("生长速度")]GrowSpeed,    //生长速度
    [System.ComponentModel.Description("收获速度")]RipeSpeed,    //收获速度
    [System.ComponentModel.Description("勘探速度")]ProspectSpeed,//勘探速度
    [System.ComponentModel.Description("开采速度")]MineSpeed,    //开采速度
    [System.ComponentModel.Description("生产速度")]ProduceSpeed, //生产速度
    [System.ComponentModel.Description("练功效率")]PracticeFactor,   //练武熟练度增量
    [System.ComponentModel.Description("走火入魔几率")]ZouhuoRumo,  //走火入魔几率升高倍率
    [System.ComponentModel.Description("治疗效果")]HealFactor,  //治疗角色效率倍率
    /// <summary>
    /// Count is 11, the number of properties above it.
    /// </summary>
    Count,      //计数
}
#endregion
#endregion
