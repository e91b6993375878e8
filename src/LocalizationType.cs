/*
 * Categories of localized text, each labelled by a Description attribute for display. Count is 17,
 * one past RandomQuest, so it can size collections with one entry per category.
 */
using System.ComponentModel;

public enum LocalizationType
{
	[Description("默认")]
	Default = 0,
	[Description("武功")]
	Martial = 1,
	[Description("物品")]
	Item = 2,
	[Description("Modifier")]
	Modifier = 3,
	[Description("伤势")]
	Injury = 4,
	[Description("地图")]
	Map = 5,
	[Description("地图实体")]
	MapEntity = 6,
	[Description("环境物")]
	EnvironmentObj = 7,
	[Description("角色")]
	Character = 8,
	[Description("研究")]
	TechResearch = 9,
	[Description("森林区域")]
	ForestArea = 10,
	[Description("森林对象")]
	ForestObject = 11,
	[Description("任务")]
	Quest = 12,
	[Description("触发器")]
	Trigger = 13,
	[Description("交互")]
	Interaction = 14,
	[Description("悬赏")]
	Bounty = 15,
	[Description("随机任务")]
	RandomQuest = 16,
	Count = 17,
}
