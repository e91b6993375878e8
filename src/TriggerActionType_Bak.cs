/*
 * Trigger action kinds, each with a Description label for display and numbered implicitly from 0
 * in declaration order. No member has an explicit value, so inserting or removing one shifts the
 * number of every later member.
 */
using System.ComponentModel;

/// <summary>
/// 触发器动作类型
/// </summary>
public enum TriggerActionType_Bak
{
    /// <summary>
    /// Backpack actions 0 and 1 pair with the inventory actions 25 and 26 near the end.
    /// </summary>
    [Description("为玩家创建背包物品")]
    CreateBackpackItem,                     // 为玩家创建背包物品
    [Description("为玩家删除背包物品")]
    RemoveBackpackItem,                     // 为玩家删除背包物品
    [Description("创建地图实体")]
    CreateMapEntity,                        // 创建地图实体
    [Description("移除地图实体")]
    RemoveMapEntity,                        // 移除地图实体
    [Description("删除正在交互的实体")]
    RemoveInteractingMapEntity,             // 删除正在交互的实体
    [Description("改变阵营")]
    ChangeAlliance,                         // 改变阵营    
    [Description("地图传送")]
    Teleport,                               // 地图传送
    /// <summary>
    /// Enum and All variants alternate in pairs, the Enum form first: attribute 7 and 8, martial
    /// skill 9 and 10, skill 11 and 12.
    /// </summary>
    [Description("修改选取游历角色属性")]
    ModifyEnumTravelerAttribute,            // 修改选取游历角色属性
    [Description("修改所有游历角色属性")]
    ModifyAllTravelerAttribute,             // 修改所有游历角色属性
    [Description("修改选取游历角色武功")]
    ModifyEnumTravelerMartialSkillLevel,    // 修改选取游历角色武功
    [Description("修改所有游历角色武功")]
    ModifyAllTravelerMartialSkillLevel,     // 修改所有游历角色武功
    [Description("修改选取游历角色技艺")]
    ModifyEnumTravelerSkillLevel,           // 修改选取游历角色技艺
    [Description("修改所有游历角色技艺")]
    ModifyAllTravelerSkillLevel,            // 修改所有游历角色技艺
    [Description("修改门派声望")]
    ModifySchoolPrestige,                   // 修改门派声望
    [Description("移除触发的互动")]
    RemoveTriggeringInteraction,            // 移除触发的互动
    [Description("改变互动中的实体阵营")]
    ChangeInteractingEntityAlliance,        // 改变互动中的实体阵营
    [Description("设置触发器激活状态")]
    SetTriggerState,                        // 设置触发器激活状态
    [Description("设置任务状态")]
    SetQuestState,                          // 设置任务状态
    /// <summary>
    /// DisplayMessageFromEntity is 18 and the plain DisplayMessage is 20, with SetSwitchState
    /// between them.
    /// </summary>
    [Description("播送地图信息(指定实体)")]
    DisplayMessageFromEntity,               // 播送地图信息(指定实体)
    [Description("设置开关状态")]
    SetSwitchState,                         // 设置开关状态
    [Description("播送地图信息")]
    DisplayMessage,                         // 播送地图信息
    [Description("修改指定角色属性")]
    ModifySpecificCharacterAttribute,       // 修改指定角色属性
    [Description("修改触发的角色属性")]
    ModifyTriggeringCharacterAttribute,     // 修改触发的角色属性
    [Description("为触发角色生成随机任务")]
    CreateRandomQuestForTriggeringCharacter, // 为触发角色生成随机任务
    [Description("选取满足条件的游历角色做动作")]
    PickQualifiedCharacterAndDoAction,      // 选取满足条件的游历角色做动作
    [Description("创建仓库物品")]
    CreateInventoryItem,                    // 创建仓库物品
	[Description("删除仓库物品")]
	RemoveInventoryItem,                    // 删除仓库物品
	[Description("设置变量")]
	SetVariable,                            // 设置变量
	/// <summary>
	/// ConditionalControl, value 28, is the one entry whose Description is fully English.
	/// </summary>
	[Description("If - Then - Else")]
	ConditionalControl,                     // If - Then - Else
	/// <summary>
	/// AddModifier and RemoveModifier are 29 and 30; AddInjury and CureInjury follow as 31 and 32.
	/// </summary>
	[Description("添加Buff")]
	AddModifier,                            // 添加Buff
	[Description("移除Buff")]
	RemoveModifier,                         // 移除Buff
	[Description("添加伤势")]
	AddInjury,                              // 添加伤势
	[Description("治疗伤势")]
	CureInjury,                             // 治疗伤势

    /// <summary>
    /// Count is 33, one past CureInjury, so it equals the number of actions listed.
    /// </summary>
    Count
}
