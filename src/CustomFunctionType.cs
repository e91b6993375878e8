/*
 * Defines the closed set of custom function kinds as one enum, each member carrying a display
 * label in a Description attribute from System.ComponentModel. No member sets an explicit value,
 * so the numbering follows declaration order. The #region blocks are editor folding only and form
 * four broad groups: value-returning functions (普通函数), boolean conditions (布尔函数), actions (行动函数)
 * and context values (上下文). Count closes the list as the member total. Because meaning is tied to
 * position, any code that stores or compares these as integers depends on the order shown here.
 */
using System.ComponentModel;

/// <summary>
/// The underlying type is the default int. Any integer from 0 up to Count minus one casts back to a
/// declared member. Each label can be read back through reflection from the member's
/// DescriptionAttribute.
/// </summary>
public enum CustomFunctionType
{
    #region 普通函数

    #region 类型转换

    /// <summary>
    /// Numbering starts here at 0 and each later member is one more than the one before it. So
    /// IntToFloat is 0, FloatToInt is 1, VariableToFloat is 2 and VariableToString is 3. Inserting
    /// a member anywhere above another shifts that member's number by one.
    /// </summary>
    [Description("Int->Float")] IntToFloat,

    [Description("Float->Int")] FloatToInt,

    [Description("Variable->Float")] VariableToFloat,

    [Description("Variable->String")] VariableToString,

    #endregion

    #region 游戏存档数据

    #region 角色属性

    /// <summary>
    /// Counting from IntToFloat at 0, GetSchoolPrestige is 4, GetCharacterProperty is 5 and
    /// GetCharacterPropertyMax is 6.
    /// </summary>
    [Description("获取门派声望")] GetSchoolPrestige,

    [Description("角色属性当前值")] GetCharacterProperty,

    [Description("角色属性最大值")] GetCharacterPropertyMax,

    #endregion

    #region 角色

    /// <summary>
    /// Continuing the count, GetFilterCharacter is 7. The character lookups that follow are
    /// adjacent values, but nothing in the enum links them except their order.
    /// </summary>
    [Description("选取角色")] GetFilterCharacter,

    [Description("遍历角色")] GetEnumCharacter,

    [Description("玩家掌门")] GetLeader,

    [Description("角色实体对应的角色")] GetCharacterFromEntityData,

    [Description("角色ID")] GetCharacterID,

    [Description("通过ID获得角色")] GetCharacterByID,

    [Description("获取角色名称")] GetCharacterName,

    #endregion

    #region 角色组

    /// <summary>
    /// The list members here produce or read character groups. GetRandomCharacterFromList and
    /// GetCharacterListAmount take a group as their input, which pairs them with the group
    /// producers just above.
    /// </summary>
    [Description("获取玩家角色组")] GetPlayerCharacterList,

    [Description("获取玩家角色组(指定条件)")] GetPlayerCharacterListMatching,

    [Description("游历角色组")] GetTravelPlayerList,

    [Description("角色组中随机角色")] GetRandomCharacterFromList,

    [Description("角色组中角色数量")] GetCharacterListAmount,

    #endregion

    #region 武功

    [Description("武功属性")] GetMartialProperty,

    [Description("招式属性")] GetMoveProperty,

    /// <summary>
    /// These three martial lookups keyed on a character are mirrored by
    /// GetBattleEntitySpecificTypeMartial, GetBattleEntitySpecifigEquipedMartial and
    /// GetBattleEntitySpecificMartial in the battle group. Keeping the two sets aligned makes the
    /// character and battle-entity variants easy to match.
    /// </summary>
    [Description("获取角色指定类型武功")] GetSpecificTypeMartial,

    [Description("获取角色已装备的指定武功")] GetSpecifigEquipedMartial,

    [Description("获取角色指定武功")] GetChrSpecificMartial,

    [Description("获取角色装备")] GetChrEquipment,

    #endregion

    #region 修改器

    /// <summary>
    /// Each member in this block reads one field from a modifier, and GetModifier is the one that
    /// yields a modifier. The condition group has a matching set of modifier events, and the action
    /// group has add and remove members.
    /// </summary>
    [Description("Modifier的ID")] ModifierID,

    [Description("Modifier层数")] ModifierStack,

    [Description("Modifier的武功ID")] ModifierMartialID,

    [Description("Modifier的武功/招式")] ModifierMartialMove,

    [Description("Modifier的施法者角色")] ModifierCasterChr,

    [Description("Modifier的目标角色")] ModifierTargetChr,

    [Description("获取Modifier")] GetModifier,

    #endregion

    #region 战斗

    /// <summary>
    /// The battle-entity getters come in attack, dodge and parry triples, one triple for the
    /// martial art and one for the move information. GetBattleEntityProperty and
    /// GetBattleEntityPropertyMax repeat the current-value and maximum pair used for characters.
    /// </summary>
    [Description("战斗-获取战斗实体的角色")] GetBattleEntityChr,

    [Description("战斗-获取战斗实体的攻击武功")] GetBattleEntityAtkMartial,

    [Description("战斗-获取战斗实体的闪避武功")] GetBattleEntityDodgeMartial,

    [Description("战斗-获取战斗实体的招架武功")] GetBattleEntityParryMartial,

    [Description("战斗-获取战斗实体的攻击招式")] GetBattleEntityAtkMoveInfo,

    [Description("战斗-获取战斗实体的闪避招式")] GetBattleEntityDodgeMoveInfo,

    [Description("战斗-获取战斗实体的招架招式")] GetBattleEntityParryMoveInfo,

    [Description("战斗-获取战斗实体的属性")] GetBattleEntityProperty,

    [Description("战斗-获取战斗实体的属性最大值")] GetBattleEntityPropertyMax,

    [Description("获取战斗实体指定类型武功")] GetBattleEntitySpecificTypeMartial,

    [Description("获取战斗实体已装备的指定武功")] GetBattleEntitySpecifigEquipedMartial,

    [Description("获取战斗实体指定武功")] GetBattleEntitySpecificMartial,

    #endregion

    #region 装备

    [Description("获取角色武器属性")] GetCharacterWeaponProperty, 

    #endregion

    #region 战术

    [Description("获取战斗实体罪恶值")] GetBattleEntityCriminalValue, 

    #endregion

    #region 物品

    /// <summary>
    /// Amount, info ID, weight and value getters for items sit next to the player's owned,
    /// backpack, spare-load and money figures. Their labels distinguish the storehouse count (仓库)
    /// from the travel backpack count (游历背包).
    /// </summary>
    [Description("物品数据的数量")] GetItemDataAmount,

    [Description("物品数据的信息ID")] GetItemDataInfoID,

    [Description("仓库拥有物品数")] GetOwnedItemAmount,

    [Description("游历背包物品数")] GetBackpackItemAmount,

    [Description("物品重量")] GetItemWeight,

    [Description("背包剩余重量")] GetSpareLoad,

    [Description("物品价值")] GetItemValue,

    [Description("玩家金钱")] GetMoney,

    #endregion

    #region 位置

    /// <summary>
    /// The position getters return map regions or entity counts. GetMapFromMapRegion turns a region
    /// into its map, which CheckMap in the condition group compares.
    /// </summary>
    [Description("当前交互的角色实体")] GetInteractingCharacterEntity,

    [Description("获取玩家位置")] GetPlayerMapRegion,

    [Description("获取实体位置")] GetEntityMapRegion,

    [Description("获取地图指定位置实体数量")] GetRegionEntityAmount,

    [Description("获取地图指定位置指定实体数量")] GetRegionSpecificEntityAmount,

    [Description("获取地图环境物背包指定物品数量")] GetEnvObjSpecificItemAmount,

    [Description("获取MapRegion的MapID")] GetMapFromMapRegion,

    #endregion

    #region 基建

    [Description("获取建筑ID")] GetBuildingID,

    [Description("通过ID获取建筑")] GetBuildingByID,

    [Description("建筑名称")] GetBuildingName,

    [Description("建筑数量")] BuildingAmount,
    
    /// <summary>
    /// The label limits this list to finished buildings that have durability.
    /// ModifierBuildingDurability in the action group is the member that changes that durability.
    /// </summary>
    [Description("获取已完成且有耐久的建筑ID列表")] GetFinishedDamagedBuildingIDList,

    #endregion
    
    #region 伤势

    [Description("伤势值")] InjuryProgress, 

    #endregion
    
    #region 随机任务

    /// <summary>
    /// The random-quest getters move between the quest and its entity, trigger, registered dynamic
    /// triggers and item. SetRandomQuestStage and GetRandomQuestByDTrigger connect them to the
    /// action group and to the dynamic triggers.
    /// </summary>
    [Description("获取当前触发的随机任务")] GetCurRandomQuest,

    [Description("获取动态触发器的随机任务")] GetRandomQuestByDTrigger,

    [Description("获取随机任务的Entity")] GetRandomQuestEntity,
 
    [Description("获取随机任务的Trigger")] GetRandomQuestTrigger, 
    
    [Description("获取随机任务已注册的动态触发器")] GetRandomQuestAddedTrigger, 
    
    [Description("获取随机任务的随机Item")] GetRandomQuestItem, 

    #endregion

    #endregion

    #region 运行时数据

    #region 时间

    /// <summary>
    /// Time is counted in quarters here. TimeSumQuarter adds to such a total, and TimeElapsedEvent
    /// fires on a total-quarter value, so all three share one unit.
    /// </summary>
    [Description("当前游戏总时刻数")] NowTimeTotalQuarter,

    [Description("当前游戏时间-时")] NowTimeHours,

    #endregion

    #endregion

    #region 自定义

    #region Int

    /// <summary>
    /// The integer helpers run from MinInt down to GenericDamage, and the Float region further down
    /// has a separate set. FloorValue and FloorFloat share the label "向下取整", and CeilValue and
    /// CeilFloat share "向上取整". Because of that, a label does not identify a single member, and any
    /// lookup from label to member has to allow for duplicates.
    /// </summary>
    [Description("整数最小值")] MinInt,

    [Description("整数最大值")] MaxInt,

    [Description("整数求和")] SumInt,

    [Description("整数乘法")] MultiplyInt,

    [Description("整数运算")] CalculateInt,

    [Description("随机数")] Random,

    [Description("条件选择整数")] ConditionInt,

    [Description("向下取整")] FloorValue,

    [Description("向上取整")] CeilValue,

    [Description("四舍五入")] RoundValue,

    /// <summary>
    /// SetVariableByFormular in the action group shares this member's spelling of the formula
    /// concept.
    /// </summary>
    [Description("公式")] Formular,

    [Description("通用命中公式")] GenericHit,

    [Description("通用命中公式2")] GenericHit2,

    [Description("通用伤害公式")] GenericDamage,

    #endregion

    #region 时间

    [Description("时刻求和")] TimeSumQuarter,

    #endregion

    #region 文本

    /// <summary>
    /// These text producers return strings. Concat and GetReplaceText combine or alter text, while
    /// GetText and GetTriggerText fetch it by scope, with the labels separating global text from
    /// trigger text.
    /// </summary>
    [Description("全局文本")] GetText,

    [Description("触发器文本")] GetTriggerText,

    [Description("连接字符串")] Concat,

    [Description("替换文本")] GetReplaceText,

    #endregion

    #region 缓存

    /// <summary>
    /// The cache concept appears three times, once in each function group. GetCacheObj reads a
    /// value, CacheObjCondition is the boolean form, and CacheObj is the action.
    /// </summary>
    [Description("获取缓存对象(不安全)")] GetCacheObj,

    #endregion

    #region 列表

    [Description("获取Int组数量")] GetIntListLength,

    [Description("从Int组中获取随机值")] GetIntListRandomValue,

    [Description("获取String组数量")] GetStringListLength,

    [Description("从String组中获取随机值")] GetStringListRandomValue,

    #endregion

    #region 触发器相关数据

    /// <summary>
    /// VariableValue reads a trigger variable, CheckVariable compares one and SetVariable with
    /// SetVariableByFormular writes one. Together they form the full read, test and write set for
    /// trigger variables.
    /// </summary>
    [Description("触发器变量值")] VariableValue,

    #endregion

    #region Float

    /// <summary>
    /// The float helpers mirror the integer ones, including the shared floor and ceil labels noted
    /// at MinInt. ClampFloat and RandFloat have no integer counterpart apart from Random.
    /// </summary>
    [Description("浮点数运算")] CalculateFloat,

    [Description("向下取整")] FloorFloat,

    [Description("向上取整")] CeilFloat,

    [Description("取最大值")] MaxFloat,

    [Description("取最小值")] MinFloat,

    [Description("区间限定")] ClampFloat,

    [Description("随机浮点数")] RandFloat,

    #endregion

    #endregion

    #endregion

    #region 布尔函数

    #region 自定义

    #region 事件

    #region 地图事件

    /// <summary>
    /// From here on the members belong to the boolean group, starting with events that a trigger
    /// can wait on. These members are numbered straight after RandFloat, because regions do not
    /// reset numbering.
    /// </summary>
    [Description("任意地图实体事件")]
    AnyEntityEvent,
    [Description("指定地图实体事件")]
    SpecificEntityEvent,

    #endregion

    #region 时间事件

    [Description("游戏时间事件")] TimeEvent,

    [Description("游戏时间事件(总时刻数)")] TimeElapsedEvent,

    #endregion

    #region 建筑事件

    [Description("指定建筑开始建造")] SpecificBuildingStart,

    [Description("指定建筑完成")] SpecificBuildingDone,

    #endregion

    #region 玩家移动事件

    [Description("玩家移动事件")] PlayerMoveEvent,

    #endregion

    #region 交互事件

    [Description("对话框点击事件")] DialogClickEvent,

    #endregion

    #region 任务事件

    [Description("任务事件")] QuestEvent,

	#endregion
    
    #region 地图事件
    
    [Description("玩家进入地图事件")] EnterMapnEvent,
    
    #endregion

    #region 战斗

    /// <summary>
    /// Most move events come in pairs: a "当前招式" (current move) form with Specific in the name,
    /// followed by a "任意招式" (any move) form. The order within each pair is start, hit, PoZhao,
    /// PoQi, all-hit, crit, miss, damage and end.
    /// </summary>
    [Description("任意角色当前招式开始释放")] GenericEntitySpecificMovesStart,

    [Description("任意角色任意招式开始释放")] GenericEntityMovesStart,

    [Description("任意角色当前招式命中")] GenericEntitySpecificMovesHit,

    [Description("任意角色任意招式命中")] GenericEntityMovesHit,

    [Description("任意角色当前招式破招")] GenericEntitySpecificMovesPoZhao,

    [Description("任意角色任意招式破招")] GenericEntityMovesPoZhao,

    [Description("任意角色当前招式破气")] GenericEntitySpecificMovesPoQi,

    [Description("任意角色任意招式破气")] GenericEntityMovesPoQi,

    [Description("任意角色当前招式完全命中")] GenericEntitySpecificMovesAllHit,

    [Description("任意角色任意招式完全命中")] GenericEntityMovesAllHit,

    [Description("任意角色当前招式暴击")] GenericEntitySpecificMovesCrit,

    [Description("任意角色任意招式暴击")] GenericEntityMovesCrit,

    [Description("任意角色当前招式未命中")] GenericEntitySpecificMovesMiss,

    [Description("任意角色任意招式未命中")] GenericEntityMovesMiss,

    [Description("任意角色当前招式结束释放")] GenericEntitySpecificMovesEnd,

    [Description("任意角色任意招式结束释放")] GenericEntityMovesEnd,

    [Description("任意角色开始战斗")] GenericEntityStartBattle,

    [Description("任意角色被命中")] GenericEntityBeHit,

    [Description("任意角色闪避招式")] GenericEntityDodge,

    [Description("任意角色招架招式")] GenericEntityParry,

    [Description("任意角色倒下")] GenericEntityFall,

    [Description("任意角色命中")] GenericEntityHit,

    [Description("任意角色当前招式造成伤害")] GenericEntitySpecificMovesDamage,

    [Description("任意角色任意招式造成伤害")] GenericEntityMovesDamage,

    [Description("任意角色被伤害")] GenericEntityBeDamaged,

    /// <summary>
    /// The five modifier events are written without blank lines between them. This is layout only,
    /// and they still number one after another.
    /// </summary>
    [Description("(战斗中)指定Modifier附加")] ModifierAdded,
    [Description("(战斗中)指定Modifier回合开始")] ModifierTurnStart,
    [Description("(战斗中)指定Modifier效果结束")] ModifierOver,
    [Description("(战斗中)指定Modifier堆叠")] ModifierStacked,
    [Description("(战斗中)拥有指定Modifier的角色消耗内力")] ModifierCostMP,

    #endregion

    #endregion

    #region Int

    /// <summary>
    /// CompareValue and CompareFloat are the plain comparisons for the two numeric types. Not
    /// inverts a single condition.
    /// </summary>
    [Description("比较数值")] CompareValue,

    #endregion

    #region Float

    [Description("比较浮点数")] CompareFloat,

    #endregion

    #region 条件

    [Description("条件不成立")] Not,

    #endregion

    #region 文本

    [Description("检查字符串包含")] CheckString,

    #endregion

    #region 角色

    [Description("检查角色派遣类型")] CheckCharacterDispatch,

    [Description("检查角色计划类型")] CheckCharacterSchedule,

    [Description("检查角色在门派中")] CheckCharacterInSchool,

    #endregion

    #region 物品

    [Description("比较物品信息")] CheckItemInfo,

    #endregion

    #region 自建条件(内部用)
	#region 角色

	/// <summary>
	/// The region label marks these three checks for internal use. They still take ordinary enum
	/// values like every other member.
	/// </summary>
	[Description("检查指定角色属性")] CheckSpecificCharacterAttribute, 

	[Description("检查指定角色技艺")] CheckSpecificCharacterSkill, 

	[Description("检查指定角色武功")] CheckSpecificCharacterMartialSkill, 

	#endregion
    #endregion

    #region 剧情

    [Description("检查任务阶段")] CheckQuestStage,

    [Description("检查开关状态")] CheckSwitchStatus,

    #endregion

    #region 随机事件

    [Description("检查被给予的物品")] CheckGivenItem,

    #endregion
    
    #region 实体

    [Description("检查物品类型")] CheckItemType,

    [Description("检查地图实体(信息ID)")] CheckEntityInfo,

    [Description("检查地图实体类型")] CheckEntityType,

    [Description("检查尸体对应角色信息")] CheckCorpseChrInfo,

    [Description("检查人头对应角色信息")] CheckHeadChrInfo,

    #endregion

    #region 条件控制函数

    /// <summary>
    /// AndCondition and OrCondition combine two conditions, going by their labels. The Multiple
    /// forms take a list of conditions, as their labels state.
    /// </summary>
    [Description("And")] AndCondition,

    [Description("Or")] OrCondition,

    [Description("And,多项条件")] MultipleAndCondition,

    [Description("Or,多项条件")] MultipleOrCondition,

    #endregion

    #region 关系

    [Description("检查角色的门派")] CompareCharacterFamily,

    [Description("检查角色的门派关系")] CheckCharacterFamilyRelation,

    [Description("检查玩家的门派关系")] CheckPlayerFamilyRelation,

    #endregion

    #region 变量相关

    [Description("比较变量值")] CheckVariable,

    #endregion

    #region 棋谱

    [Description("检查棋谱完成状态")] CheckWeiqiKifuFinish,

    #endregion

    #region 角色组

    [Description("角色在角色组中")] CheckCharacterListContainCharacter,

    /// <summary>
    /// These two members carry a condition across a character group: AnyCharacterListCondition
    /// requires that at least one member matches and AllCharacterListCondition requires that every
    /// member matches. This parallels ForCharacterGroupDoAction in the action group.
    /// </summary>
    [Description("角色组中任意角色满足条件")] AnyCharacterListCondition,

    [Description("角色组中所有角色满足条件")] AllCharacterListCondition,

    #endregion

    #region 位置

    [Description("比较位置")] CheckMapRegion,
    [Description("比较地图")] CheckMap,
    [Description("检查地图标记")] CheckMapFlag,
    [Description("检查实体状态")] CheckEntityState,
    [Description("检查实体跟随状态")] CheckEntityFollow,
    [Description("检查是否玩家")] IsPlayer,

    #endregion

    #region 缓存

    [Description("缓存对象(不安全)")] CacheObjCondition,

    #endregion

    #endregion

    #endregion

    #region 行动函数

    #region 背包物品

    /// <summary>
    /// The action group starts here. The label for CreateBackpackItem says it ignores the load
    /// limit, while TryCreateBackpackItem is the ItemInfo form of the same action.
    /// </summary>
    [Description("为玩家创建背包物品(不看负重)")] CreateBackpackItem,

    [Description("为玩家创建背包物品(ItemInfo)")] TryCreateBackpackItem,

    [Description("为玩家删除背包物品(ItemInfo)")] RemoveBackpackItem,

    [Description("为玩家删除背包物品(ItemData)")] RemoveBackpackItemData,

    [Description("消耗玩家金钱")] ConsumeMoney,

    #endregion

    #region 实体

    [Description("创建地图实体")] CreateMapEntity,

    [Description("移除地图实体")] RemoveMapEntity,

    [Description("移除指定地点地图实体")] RemoveRegionEntity,

    [Description("清空仇恨")] ClearHatred,

    /// <summary>
    /// Each kill or attack action against an entity has a second form keyed by EntityInfo instead
    /// of the entity itself.
    /// </summary>
    [Description("杀死角色实体")] KillCharacterEntity,
    
    [Description("杀死角色实体(EntityInfo)")] KillCharacterEntityInfo,

    [Description("角色实体攻击玩家")] CharacterEntityKillPlayer,
    
    [Description("角色实体(EntityInfo)攻击玩家")] CharacterEntityInfoKillPlayer,

    [Description("角色实体切磋玩家")] CharacterEntityCompetePlayer,

    [Description("地图传送")] Teleport,

    [Description("移动实体")] MoveEntity,

    [Description("设置实体初始位置")] SetOriginLocation,

    [Description("设置实体跟随玩家")]
    SetEntityFollowPlayer,

    [Description("设置实体昏迷")]
    SetEntityComatose,

    [Description("为实体创建背包物品")] CreateEntityBackpackItem,

    [Description("为实体删除背包物品")] RemoveEntityBackpackItem,

    #endregion

    #region 角色信息

    [Description("修改所有游历角色属性")] ModifyAllTravelerAttribute,

    [Description("修改所有游历角色武功")] ModifyAllTravelerMartialSkillLevel,

    [Description("修改所有游历角色技艺")] ModifyAllTravelerSkillLevel,

    [Description("修改门派声望")] ModifySchoolPrestige,

    [Description("修改门派关系")] ModifyAllianceRelation,

    #endregion

    #region 剧情

    [Description("设置触发器激活状态")] SetTriggerState,

    [Description("添加动态触发器")] AddDynamicTrigger,

    [Description("移除动态触发器")] RemoveDynamicTrigger,

    [Description("设置任务阶段")] SetQuestStage,
    
    [Description("设置随机任务阶段")] SetRandomQuestStage,

    [Description("设置开关状态")] SetSwitchState,

    #endregion

    #region 交互

    [Description("播送地图信息")] DisplayMessage,

    [Description("播送指定实体地图信息")] DisplayMessageFromEntity,

    [Description("显示提示")] ShowPrompt,

    #endregion

    #region 角色属性

    [Description("修改指定角色属性")] ModifySpecificCharacterAttribute,

    [Description("修改指定角色武功")] ModifySpecificCharacterMartial,

    [Description("修改指定角色技艺")] ModifySpecificCharacterSkill,

    [Description("设置角色潜能")] SetCharacterPotential,

    #endregion

    #region 角色组

    /// <summary>
    /// This member applies an action to characters chosen from a group. It is the action-side
    /// partner of the group conditions above.
    /// </summary>
    [Description("选取角色组内角色做动作")] ForCharacterGroupDoAction,

    #endregion

    #region 仓库

    [Description("创建仓库物品")] CreateInventoryItem,

    [Description("删除仓库物品")] RemoveInventoryItem,

    #endregion

    #region 缓存

    [Description("缓存对象(不安全)")] CacheObj,

    #endregion

    #region 数值操作

    [Description("设置变量(整数值)")] SetVariable,

    [Description("设置变量(公式)")] SetVariableByFormular,


    #endregion

    #region 条件控制函数

    /// <summary>
    /// ConditionalControl is the only branching action. It pairs a condition with a then action and
    /// an else action, as its label states.
    /// </summary>
    [Description("If - Then - Else")] ConditionalControl,

    #endregion

    #region 修改器

    /// <summary>
    /// Modifiers are added through different members inside and outside battle. They are removed
    /// either outright or by a stack count.
    /// </summary>
    [Description("(战斗外)添加Buff")] AddModifier,

    [Description("(战斗内)添加Buff")] AddModifierInBattle,

    [Description("移除Buff")] RemoveModifier,

    [Description("移除Buff(带层数)")] RemoveModifierWithCount,

    #endregion

    #region 伤势

    [Description("添加伤势")] AddInjury, 

    #endregion

    #region 战斗

    [Description("降低耐久度")] ReduceDurability,

    [Description("缴械")] Disarm,

    [Description("减少内力")] ReduceMP, 

    #endregion

    #region 地图

    [Description("添加地图Flag")] AddMapFlag,

    [Description("删除地图Flag")] RemoveMapFlag,

    #endregion

    #region 通用交互

    [Description("执行通用交互")] GeneralInteraction,

    #endregion

    #region 测试

    [Description("复制角色")] ImitateCharacter,

    [Description("返回门派")] BackToSchool,

    #endregion

    #region 创建游戏界面元素

    [Description("创建对话框")] CreateDialog,

    [Description("创建对话框按钮")] CreateDialogButton,

    #endregion

    #region 游戏状态

    [Description("结束游戏")] EndGame,

    [Description("开始游戏")] StartGame,

    #endregion

    #region 基建

    [Description("修改建筑耐久")] ModifierBuildingDurability, 

    #endregion
    
    #region 战术

    /// <summary>
    /// The damage actions differ by their source: direct HP damage, modifier damage with an
    /// explicit amount, and modifier damage that carries no amount in its label.
    /// SetModifierCacheValue sets the modifier cache value named in its label.
    /// </summary>
    [Description("对战斗实体造成HP伤害")] HPDamageEntity,

    [Description("使Modifier对战斗实体造成伤害(带伤害数值)")] DoModifierDamage,

    [Description("使Modifier对战斗实体造成伤害(不带伤害数值)")] DoModifierCacheDamage,

    [Description("设置Modifier缓存值")] SetModifierCacheValue,

    [Description("恢复战斗实体MP")] RecoverEntityMP,

    #endregion

    #region 门派活动

    [Description("门派事件-随机物品")] GainRandomItemInSchool,

    #endregion

    #endregion

    #region 上下文

    #region 物品相关

    /// <summary>
    /// The context group starts here. These members name values taken from the situation that
    /// triggered the run, such as the item being handled or the clicked dialog button, rather than
    /// computing them.
    /// </summary>
    [Description("上下文-被操作的物品")] ManipulatedItem,

    [Description("上下文-操作物品数量")] ManipulatedItemAmount,

    #endregion

    #region 触发相关

    [Description("上下文-触发玩家角色")] TriggerPlayer,

    [Description("上下文-触发器")] CurTrigger,

    [Description("上下文-动态触发器")] CurDynamicTrigger,

    [Description("上下文-点击的对话框按钮序号")] ClickedDialogButtonIndex,

    [Description("上下文-给予的金钱")] GivedMoney,

    #endregion

    #region 地图相关

    [Description("上下文-触发实体")] TriggerMapEntity,

    [Description("上下文-触发角色实体")] TriggerCharacterEntity,

    [Description("上下文-触发物品实体")] TriggerItemEntity,

    [Description("上下文-触发环境物实体")] TriggerEnvObjEntity,

    [Description("上下文-触发的事件类型")] TriggerMapEntityEvent,

    [Description("上下文-当前进行的地图互动")] Interaction,

    #endregion

    #region 战斗

    [Description("上下文-战斗获胜的角色组")] CombatWinners,

    #endregion

    #region 对话相关

    [Description("上下文-触发回答")] TriggerReply,
    [Description("上下文-触发询问")] TriggerAsk,

    [Description("上下文-触发角色")] TriggerCharacter,

    #endregion

    #region 战术

    /// <summary>
    /// Battle context supplies the caster, target, damage and MP cost. Damage and OriginDamage
    /// separate the current value from the original one, as their labels state.
    /// </summary>
    [Description("上下文-触发战斗实体")] TriggerBattleEntity,

    [Description("上下文-施法战斗实体")] CasterBattleEntity,

    [Description("上下文-目标战斗实体")] TargetBattleEntity,

    [Description("上下文-当前造成的伤害")] Damage,

    [Description("上下文-原始伤害")] OriginDamage,

    [Description("上下文-消耗内力")] CostMP,

    [Description("上下文-招式预设目标")] MovesDefaultTarget,

    [Description("上下文-招式影响目标")] MovesEffectedEntity,

    [Description("上下文-当前Modifier")] Modifier, 

    #endregion

    /// <summary>
    /// Count is not a function. Because every member before it is numbered implicitly from 0, its
    /// value equals the number of members declared above it. That makes it usable as an array size
    /// or an exclusive loop bound. It has to stay last, since any member added after it would fall
    /// outside that range.
    /// </summary>
    Count
}
#endregion
