/*
 * Enumerations shared across the game, many of them labelled with System.ComponentModel
 * Description attributes whose text can be read by reflection. Several enums end with a Count
 * member that equals the number of ordinary members, which makes it usable as a loop bound or
 * array length. Some enums declare alias names that share a value with another member. Others use
 * powers of two so that their values combine with bitwise OR into a set, though none of them is
 * marked with the Flags attribute.
 */
using System.ComponentModel;

public enum DamageType
{
	[Description("割伤")]
	GeShang = 0,
	[Description("刺伤")]
	CiShang = 1,
	[Description("瘀伤")]
	YuShang = 2,
	[Description("内伤")]
	NeiShang = 3,
	[Description("点穴")]
	DianXue = 4,
	[Description("抽伤")]
	ChouShang = 5,
	[Description("砸伤")]
	ZaShang = 6,
	[Description("咬伤")]
	YaoShang = 7,
	/// <summary>
	/// Count equals the number of damage kinds above it (0 through 7), so it can bound loops or
	/// size arrays indexed by DamageType.
	/// </summary>
	Count = 8,
	/// <summary>
	/// All is an alias with the same value 8 as Count, so the two names compare equal and
	/// Enum.ToString on 8 may print either name.
	/// </summary>
	All = Count,
}

public enum DataType
{
	Game = 0,
	User = 1,
	Temp = 2,
	Config = 3,
	/// <summary>
	/// Count is 4, one past Config, so it can size collections with one slot per data kind.
	/// </summary>
	Count = 4,
}

public enum DefenceEffectType
{
	[Description("吸取内力")]
	StealMP = 0,
	[Description("反击")]
	CounterAttack = 1,
	[Description("附加Modifier")]
	AddModifier = 2,
	[Description("获得Modifier")]
	AddSelfModifier = 3,
	/// <summary>
	/// Count is 4, one past AddSelfModifier.
	/// </summary>
	Count = 4,
}

public enum DependenceType
{
	BuildingLevel = 0,
	ResearchLevel = 1,
	TaskFinished = 2,
	HaveChr = 3,
	StageFinished = 4,
	Count = 5,
}

public enum DispatchType
{
	None = 0,
	Mine = 1,
	Cultivate = 2,
	Alchemy = 3,
	Smith = 4,
	Train = 5,
	Escort = 6,
	Travel = 7,
	Sleeping = 8,
	Dining = 9,
	Build = 10,
	MedicalCare = 11,
	Writing = 12,
	Cooking = 13,
	Lying = 14,
	Technology = 15,
	Explore = 16,
	Tailor = 17,
	Handwork = 18,
	Cutdown = 19,
	Hunt = 20,
	Gather = 21,
	Strike = 22,
	Process = 23,
	BreakThrough = 24,
	/// <summary>
	/// Count is 25, one past BreakThrough; the aliases after it reuse existing values and add no
	/// new kinds.
	/// </summary>
	Count = 25,
	/// <summary>
	/// Each alias below shares its value with an earlier member (Idling is 0, ExploreGroup 19,
	/// ExploreForest 20, ExploreStop 21, EscortAgency 6). A switch therefore cannot list both names
	/// of one value, and ToString may return either name.
	/// </summary>
	Idling = None,
	ExploreGroup = Cutdown,
	ExploreForest = Hunt,
	ExploreStop = Gather,
	EscortAgency = Escort,
}

public enum DrunkGameStatus
{
	NotRunning = 0,
	Running = 1,
}

public enum EnrollActionType
{
	Talk = 0,
	CompeteSkill = 1,
	Compete = 2,
	Give = 3,
}

/// <summary>
/// Values are distinct powers of two, so an entity's attributes combine into one int; for example,
/// Resetable | Container is 1 | 4 = 5. The value 8 is not assigned. Without the Flags attribute,
/// ToString on an undefined combined value prints the number rather than member names.
/// </summary>
public enum EntityAttributes
{
	[Description("可重置")]
	Resetable = 1,
	[Description("可移动")]
	Moveable = 2,
	[Description("容器")]
	Container = 4,
	[Description("切磋恢复")]
	FightRecover = 16,
	[Description("资源")]
	Resource = 32,
	[Description("庄家")]
	Banker = 64,
	[Description("弈棋者")]
	GoPlayer = 128,
	[Description("车夫")]
	CartDriver = 256,
	[Description("船夫")]
	BoatMan = 512,
	[Description("可开关")]
	Switchable = 1024,
	[Description("商人")]
	Trader = 2048,
	[Description("悬赏令")]
	BountyBoard = 4096,
	[Description("江湖散人")]
	IdleMan = 8192,
	[Description("消息灵通者")]
	WellInformed = 16384,
}

public enum EntityChatType
{
	Reply = 0,
	Greeting = 1,
	RandomTalk = 2,
	Count = 3,
}

/// <summary>
/// Values are not contiguous (9, 13, 15, 16 and 17 are unassigned) and there is no Count member, so
/// these values cannot serve as dense array indices.
/// </summary>
public enum EntityEvent
{
	[Description("死亡")]
	Death = 0,
	[Description("交谈")]
	Talk = 1,
	[Description("被给予")]
	Given = 2,
	[Description("被唤醒")]
	WakenUp = 3,
	[Description("切磋失败")]
	Defeated = 4,
	[Description("被切磋")]
	Compete = 5,
	[Description("被攻击")]
	Hit = 6,
	[Description("被交易")]
	Trade = 7,
	[Description("被拾取")]
	Pick = 8,
	[Description("被打听")]
	Ask = 10,
	[Description("驾车")]
	Ride = 11,
	[Description("被偷窃")]
	Steal = 12,
	[Description("下棋")]
	PlayWeiqi = 14,
	[Description("被查看")]
	Investigate = 18,
	[Description("被放入")]
	PutIn = 19,
	[Description("被取出")]
	TakeOut = 20,
	[Description("被采集")]
	Gather = 21,
	[Description("被回答")]
	Reply = 22,
	[Description("昏倒")]
	Faint = 23,
	[Description("恢复虚弱")]
	Awake = 24,
	[Description("切磋胜利")]
	WinCompete = 25,
	[Description("决斗胜利")]
	WinDuel = 26,
	[Description("与玩家相遇")]
	MeatPlayer = 27,
	[Description("撑船")]
	Ship = 28,
	[Description("被打开")]
	SwitchOn = 29,
	[Description("被关闭")]
	SwitchOff = 30,
}

public enum EntityForward
{
	/// <summary>
	/// The values are -1 and 1, so a member cast to int can act as a sign; multiplying an offset by
	/// (int)Left negates it.
	/// </summary>
	Left = -1,
	Right = 1,
}

/// <summary>
/// None is 0 and the rest are single bits, so states combine with bitwise OR, and a test such as
/// (state &amp; Dead) != 0 checks one bit. GeneralInteraction.AvailableState holds a value of this
/// type.
/// </summary>
public enum EntityState
{
	None = 0,
	Normal = 1,
	Hide = 2,
	Dead = 4,
	Comatose = 8,
	Fighting = 16,
}

public enum EntityTempValue
{
	HatredTime = 0,
	ResetTime = 1,
	WakeUpTime = 2,
	IsCoagent = 3,
	LifeTime = 4,
	IsAssist = 5,
	DropFromPlayer = 6,
	/// <summary>
	/// Count is 7, one past DropFromPlayer.
	/// </summary>
	Count = 7,
}

public enum EnvironmentObjStatus
{
	[Description("默认")]
	Off = 0,
	[Description("开启")]
	On = 1,
	/// <summary>
	/// Count is 2, the number of switch states.
	/// </summary>
	Count = 2,
}

public enum EnvironmentObjText
{
	[Description("关-名字")]
	DefaultName = 0,
	[Description("关-描述")]
	DefaultDesc = 1,
	[Description("开-名字")]
	SwitchName = 2,
	[Description("开-描述")]
	SwitchDesc = 3,
	[Description("开-互动名字")]
	SwitchOnOperationName = 4,
	[Description("关-互动名字")]
	SwitchOffOperationName = 5,
	[Description("开-互动消息")]
	SwitchOnOperationDesc = 6,
	[Description("关-互动消息")]
	SwitchOffOperationDesc = 7,
	[Description("开-消息")]
	SwitchOnMessage = 8,
	[Description("关-消息")]
	SwitchOffMessage = 9,
	/// <summary>
	/// MaxCount and Count share the value 10, one past SwitchOffMessage, so either name can size a
	/// per-text array.
	/// </summary>
	MaxCount = 10,
	Count = 10,
}

/// <summary>
/// Member order differs from EquipmentType (Armor is 3 here but 0 there), so casting a value
/// between the two enums does not keep its meaning.
/// </summary>
public enum EquipmentPosition
{
	Weapon = 0,
	Body = 1,
	Special = 2,
	Armor = 3,
	Tool = 4,
	Count = 5,
}

public enum EquipmentType
{
	Armor = 0,
	Special = 1,
	Gloves = 2,
	Sword = 3,
	Blade = 4,
	Staff = 5,
	Hidden = 6,
	Cloth = 7,
	Tool = 8,
	Count = 9,
}

public enum EscortEventEffectType
{
	Distance = 0,
	CargoValue = 1,
	ManPower = 2,
}

public enum FoodProperty
{
	/// <summary>
	/// Count is 0 and is the only member, so anything sized or looped by it covers no properties.
	/// </summary>
	Count = 0,
}

public enum ForestWorkStatus
{
	Head = 0,
	Searching = 1,
	Working = 2,
	Count = 3,
}

public enum ForestWorkType
{
	Cut = 0,
	Hunt = 1,
	Collect = 2,
	Count = 3,
}

public enum FormatParamType
{
	ENTITY = 0,
	PLAYER = 1,
	REGION = 2,
	MAP = 3,
	Dress = 4,
	Carry = 5,
	Armor = 6,
	Weapon = 7,
	IT = 8,
	School = 9,
	ItemWithUnit = 10,
	ITEM = 11,
	RESPECT = 12,
	RUDE = 13,
	Alliance = 14,
	AllianceFriend = 15,
	AllianceEnemy = 16,
	SELF = 17,
	SELFRUDE = 18,
	NumeralMeasure = 19,
	PlayerSurname = 20,
	PlayerPersonalName = 21,
	Characteristic = 22,
	SKILL = 23,
	VALUE = 24,
	NAME = 25,
	Cloth = 26,
	Count = 27,
}

public enum FormularItemType
{
	Constant = 0,
	Function = 1,
	Symbol = 2,
	IntFunction = 3,
	Count = 4,
}

/// <summary>
/// Each Description holds the arithmetic symbol for its member, so the symbol text can be read from
/// the attribute.
/// </summary>
public enum FormularSymbolType
{
	[Description("+")]
	Plus = 0,
	[Description("-")]
	Minus = 1,
	[Description("*")]
	Multiply = 2,
	[Description("/")]
	Divide = 3,
	[Description("(")]
	LeftBracket = 4,
	[Description(")")]
	RightBracket = 5,
	/// <summary>
	/// Count is 6, covering four operators and two brackets.
	/// </summary>
	Count = 6,
}

/// <summary>
/// Descriptions are display labels for each argument kind. Character and CharacterList carry
/// identical text, as do MartialSkill and MartialData, so a label alone does not identify one
/// member.
/// </summary>
public enum FunctionArgType
{
	[Description("无参数")]
	Null = 0,
	[Description("任意类型")]
	Any = 1,
	[Description("Int值")]
	Value = 2,
	[Description("Bool值")]
	BoolValue = 3,
	[Description("Float值")]
	FloatValue = 4,
	[Description("String值")]
	StringValue = 5,
	[Description("整型变量")]
	Variable = 6,
	[Description("Int组")]
	IntList = 7,
	[Description("Bool组")]
	BoolList = 8,
	[Description("Float组")]
	FloatList = 9,
	[Description("String组")]
	StringList = 10,
	[Description("触发器")]
	Trigger = 11,
	[Description("动态触发器")]
	DynamicTrigger = 12,
	[Description("算术运算符")]
	ArithmeticOperator = 13,
	[Description("比较")]
	ComparisonOperator = 14,
	[Description("修改方式")]
	ValueAlterMode = 15,
	[Description("时刻number")]
	TimeNumber = 16,
	[Description("时刻(总刻数)")]
	TimeQuarter = 17,
	[Description("时间段(刻数)")]
	TimePeriodQuarter = 18,
	[Description("文本")]
	Text = 19,
	[Description("触发器事件")]
	TriggerEvent = 20,
	[Description("触发器变量ID")]
	TriggerVariableID = 21,
	[Description("公式")]
	Formular = 22,
	/// <summary>
	/// FailedDesc carries no Description attribute, unlike the members around it.
	/// </summary>
	FailedDesc = 23,
	[Description("条件")]
	SingleCondition = 24,
	[Description("角色事件")]
	EntityEvent = 25,
	[Description("文本颜色")]
	TextColor = 26,
	[Description("角色-角色数据")]
	Character = 27,
	[Description("角色-角色数据")]
	CharacterList = 28,
	[Description("角色-信息ID")]
	CharacterInfoID = 29,
	[Description("角色-属性")]
	ChrProperty = 30,
	[Description("角色-信息分类")]
	CharacterClass = 31,
	[Description("角色-派遣类型")]
	DispatchType = 32,
	[Description("地图-实体数据")]
	MapEntityData = 33,
	[Description("地图-实体信息")]
	MapEntityInfo = 34,
	[Description("地图-角色实体数据")]
	CharacterEntity = 35,
	[Description("地图-物品实体数据")]
	ItemEntity = 36,
	[Description("地图-环境物实体数据")]
	EnvironmentObjEntity = 37,
	[Description("地图")]
	Map = 38,
	[Description("地点")]
	Region = 39,
	[Description("地图-地点")]
	MapRegion = 40,
	[Description("地图Flag")]
	MapFlag = 41,
	[Description("地图通用交互类型")]
	GeneralInteractionType = 42,
	[Description("地图实体状态")]
	MapEntityState = 43,
	[Description("武功-ID")]
	MartialID = 44,
	[Description("武功")]
	MartialSkill = 45,
	[Description("武功")]
	MartialData = 46,
	[Description("武功-类型")]
	MartialType = 47,
	[Description("武功-属性")]
	MartialProperty = 48,
	[Description("武功-武功招式")]
	MartialMove = 49,
	[Description("武功-招式ID")]
	MartialMoveID = 50,
	[Description("武功-招式Info")]
	MartialMoveInfo = 51,
	[Description("武功-招式属性")]
	MovesProperty = 52,
	[Description("物品-数据")]
	ItemData = 53,
	[Description("物品-信息")]
	ItemInfo = 54,
	[Description("物品-分类")]
	ItemType = 55,
	[Description("物品-品质")]
	ItemQuality = 56,
	[Description("物品-特征")]
	ItemInfoAttributes = 57,
	[Description("物品-装备类型")]
	EquipmentPosition = 58,
	[Description("物品-属性")]
	ItemProperty = 59,
	[Description("生产技能")]
	Skill = 60,
	[Description("Modifier")]
	Modifier = 61,
	[Description("ModifierID")]
	ModifierID = 62,
	[Description("Modifier属性")]
	ModifierProperty = 63,
	[Description("伤势")]
	InjuryID = 64,
	[Description("建筑-信息ID")]
	BuildingInfoID = 65,
	[Description("建筑-数据")]
	BuildingData = 66,
	[Description("任务")]
	Quest = 67,
	[Description("任务-状态")]
	QuestState = 68,
	[Description("随机任务")]
	RandomQuest = 69,
	[Description("随机任务阶段")]
	RandomQuestStage = 70,
	[Description("门派")]
	Family = 71,
	[Description("门派关系")]
	FamilyRelationLevel = 72,
	[Description("围棋棋局")]
	WeiqiKifu = 73,
	[Description("交互")]
	SpecialInteraction = 74,
	[Description("战斗实体")]
	BattleEntity = 75,
	[Description("战斗实体列表")]
	BattleEntityList = 76,
	[Description("战斗BattleAction")]
	BattleAction = 77,
	[Description("伤害类型")]
	BattleDamageType = 78,
	/// <summary>
	/// Count is 79, one past BattleDamageType.
	/// </summary>
	Count = 79,
}

public enum FunctionReturnType
{
	Object = 0,
	Int = 1,
	Float = 2,
	Bool = 3,
}

public enum FunctionValueType
{
	Function = 0,
	Int = 1,
	Float = 2,
	String = 3,
	Bool = 4,
	Count = 5,
}

public enum GambleStep
{
	Preparing = 0,
	WaitingForBets = 1,
	Dicing = 2,
	OpeningResult = 3,
	Over = 4,
}

public enum GameResourceType
{
	/// <summary>
	/// First is an alias with the same value 0 as Wood, so a loop from First up to, but not
	/// including, Count visits all seven resource kinds.
	/// </summary>
	First = 0,
	Wood = 0,
	Food = 1,
	Stone = 2,
	Copper = 3,
	Iron = 4,
	Coal = 5,
	Uranium = 6,
	Count = 7,
}

public enum GenderType
{
	Male = 0,
	Female = 1,
	NonHuman = 2,
	Eunuch = 3,
	/// <summary>
	/// Count is 4, one past Eunuch.
	/// </summary>
	Count = 4,
}

/// <summary>
/// 19 is unassigned, since SwitchOff is 18 and WakeUp is 20, and there is no Count member.
/// </summary>
public enum GeneralInteractionType
{
	[Description("交谈")]
	Talk = 0,
	[Description("给予")]
	Give = 1,
	[Description("交易")]
	Trade = 2,
	[Description("打听")]
	Ask = 3,
	[Description("回答")]
	Reply = 4,
	[Description("切磋")]
	Compete = 5,
	[Description("攻击")]
	Hit = 6,
	[Description("偷窃")]
	Steal = 7,
	[Description("下注")]
	Bet = 8,
	[Description("下棋")]
	PlayWeiqi = 9,
	[Description("乘车")]
	Ride = 10,
	[Description("乘船")]
	Ship = 11,
	[Description("拾取")]
	Pick = 12,
	[Description("查看")]
	Investigate = 13,
	[Description("放入")]
	PutIn = 14,
	[Description("取出")]
	TakeOut = 15,
	[Description("采集")]
	Gather = 16,
	[Description("打开")]
	SwitchOn = 17,
	[Description("关闭")]
	SwitchOff = 18,
	[Description("唤醒")]
	WakeUp = 20,
	[Description("斩首")]
	Decapitate = 21,
	[Description("交流技艺")]
	CompeteSkill = 22,
}

public enum GlobalState
{
	LoadData = 0,
	DataLoaded = 1,
}

/// <summary>
/// Values 1, 2 and 4 are single bits, so check kinds combine with bitwise OR; for example, Dodge |
/// Parry = 3. No member has the value 0.
/// </summary>
public enum HitCheckType
{
	[Description("闪避")]
	Dodge = 1,
	[Description("招架")]
	Parry = 2,
	[Description("御气")]
	ForceResist = 4,
}

public enum InjuryFactor
{
	[Description("气血影响系数")]
	HPFactor = 0,
	[Description("效率影响系数")]
	EfficiencyFactor = 1,
	Count = 2,
}

public enum InjuryInfoProperty
{
	[Description("自愈恢复速度")]
	BaseRecoverSpeed = 0,
	[Description("治疗难度(1-10)")]
	TreatDifficulty = 1,
	Count = 2,
}

public enum InjuryStatus
{
	Untreated = 0,
	Treating = 1,
	Treated = 2,
	Count = 3,
	/// <summary>
	/// Recover is an alias sharing the value 2 with Treated; it is declared after Count and does
	/// not change the count of 3.
	/// </summary>
	Recover = Treated,
}

public enum InjuryType
{
	Injury = 0,
	Disease = 1,
}

/// <summary>
/// Each flag equals 1 shifted left by the GenderType value of the same name; for example, Eunuch 3
/// gives 1 &lt;&lt; 3 = 8. A set of allowed genders therefore fits in one int.
/// </summary>
public enum ItemGenderFlag
{
	[Description("男")]
	Male = 1,
	[Description("女")]
	Female = 2,
	[Description("非人")]
	NonHuman = 4,
	[Description("阴阳人")]
	Eunuch = 8,
}

/// <summary>
/// Powers of two from 1 to 64, so one item can carry several attributes combined with bitwise OR;
/// for example, IsWeapon | Throwable = 3.
/// </summary>
public enum ItemInfoAttributes
{
	[Description("武器")]
	IsWeapon = 1,
	[Description("可投掷")]
	Throwable = 2,
	[Description("可使用")]
	Useable = 4,
	[Description("可出售")]
	Salable = 8,
	[Description("可收集")]
	Collectable = 16,
	[Description("势力需求物品")]
	AllianceDemand = 32,
	[Description("是货币")]
	IsMoney = 64,
}

public enum ItemProperty
{
	/// <summary>
	/// Members tagged with an ItemProperty attribute are grouped by ItemPropertyType bits; untagged
	/// members such as this one belong to no group.
	/// </summary>
	EquipType = 0,
	Projectile = 1,
	[ItemProperty(ItemPropertyType.Base)]
	ItemUnit = 2,
	[ItemProperty(ItemPropertyType.Base)]
	Value = 3,
	/// <summary>
	/// Weight's attribute combines Base | Material, which is 1 | 2 = 3, so a bit test for either
	/// group matches it.
	/// </summary>
	[ItemProperty(ItemPropertyType.Base | ItemPropertyType.Material)]
	Weight = 4,
	[ItemProperty(ItemPropertyType.Material)]
	ForgeValue = 5,
	[ItemProperty(ItemPropertyType.Material)]
	Hardness = 6,
	[ItemProperty(ItemPropertyType.Material)]
	Tenacity = 7,
	MaxDurability = 8,
	Durability = 9,
	WearedChrID = 10,
	Quality = 11,
	[ItemProperty(ItemPropertyType.Optional)]
	SuccessRate = 12,
	[ItemProperty(ItemPropertyType.Optional)]
	Cooldown = 13,
	ContainRecipe = 14,
	PaperMartialType = 15,
	PaperMinLevel = 16,
	PaperMaxLevel = 17,
	PaperExp = 18,
	ResourceType = 19,
	Group = 20,
	[ItemProperty(ItemPropertyType.Decoration)]
	Comfort = 21,
	[ItemProperty(ItemPropertyType.Decoration)]
	Beauty = 22,
	Count = 23,
	/// <summary>
	/// Max is an alias of Count, with the value 23.
	/// </summary>
	Max = Count,
}

/// <summary>
/// None is 0 and the rest are single bits, so the attribute arguments on ItemProperty can join
/// several groups with bitwise OR.
/// </summary>
public enum ItemPropertyType
{
	None = 0,
	Base = 1,
	Material = 2,
	Optional = 4,
	Decoration = 8,
}

public enum ItemQuality
{
	[Description("略有瑕疵")]
	Noraml = 0,
	[Description("完美无瑕")]
	NotBad = 1,
	[Description("匠心独具")]
	Good = 2,
	[Description("巧夺天工")]
	Perfect = 3,
	[Description("无上神品")]
	God = 4,
	/// <summary>
	/// Count is 5, one past God.
	/// </summary>
	Count = 5,
}

public enum ItemSubType
{
	Ore = 0,
	Food = 1,
	Seed = 2,
	CrudeDrugs = 3,
	Currency = 4,
	Other = 5,
	Cloth = 6,
	SpecialEquipment = 7,
	Gloves = 8,
	Sword = 9,
	Blade = 10,
	Staff = 11,
	Hidden = 12,
	HealMedicine = 13,
	GiftMedicine = 14,
	PotentialMedicine = 15,
	BattleMedicine = 16,
	WheathenFood = 17,
	VegetarianFood = 18,
	MeatFood = 19,
	AquaticFood = 20,
	Wine = 21,
	Tea = 22,
	Task = 23,
	MartialBook = 24,
	MartialRecord = 25,
	MartialSummary = 26,
	MartialPaper = 27,
	CookBook = 28,
	MedicineRecipe = 29,
	Bed = 30,
	Seat = 31,
	Decoration = 32,
	ClothMartial = 33,
	Fruit = 34,
	WoodMartial = 35,
	StoneMartial = 36,
	Gem = 37,
	BreakthroughMedicine = 38,
	Armor = 39,
	Tool = 40,
	Metal = 41,
	/// <summary>
	/// Count is 42, one past Metal.
	/// </summary>
	Count = 42,
}

public enum ItemType
{
	ProduceMaterial = 0,
	Other = 1,
	Equipment = 2,
	Medicine = 3,
	CookedFood = 4,
	Task = 5,
	Book = 6,
	Decoration = 7,
}

public enum MapEntityType
{
	[Description("角色")]
	Character = 0,
	[Description("物品")]
	Item = 1,
	[Description("环境物")]
	EnvironmentObj = 2,
	[Description("尸体")]
	Corpse = 3,
	/// <summary>
	/// Count is 4, one past Corpse.
	/// </summary>
	Count = 4,
}

/// <summary>
/// Powers of two from 1 to 128, so several player states can be set at once. There is no zero
/// member, so an empty set has no name.
/// </summary>
public enum MapPlayerState
{
	Idle = 1,
	Attacked = 2,
	Stealing = 4,
	Sneaking = 8,
	Battle = 16,
	NoEscape = 32,
	NoDeath = 64,
	Navigating = 128,
}

public enum MartialMoveTexts
{
	[Description("招式名称")]
	Name = 0,
	[Description("招式描述")]
	Desc = 1,
	[Description("释放描述")]
	CastDesc = 2,
	[Description("命中描述")]
	HitDesc = 3,
	[Description("未命中描述")]
	MissDesc = 4,
	Count = 5,
	/// <summary>
	/// Max is an alias sharing the value 5 with Count.
	/// </summary>
	Max = Count,
}
