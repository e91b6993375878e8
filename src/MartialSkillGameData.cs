/*
 * Holds martial skill game tables as public fields only, with no methods, so callers fill and read
 * every map and array directly.
 */
using System.Collections.Generic;

public class MartialSkillGameData {
	public Dictionary<int, MartialSkillTypeInfo> SkillTypeInfoMap;
	public MartialSkillRankData[] SkillRankDataArray;
	public MartialChokepointInfo[] ChokepointInfos;
	public Dictionary<int, int> WeaponSkillMap; // <weaponID, martialSkillTypeID>
	public int[] SkillGradeTypeNameArray; // 流派技能品质名字缓存
	public int[] MovesTargetNameArray; // 动作的目标名字缓存
	public Dictionary<string, int> MartialPropertyNameMap; // 流派技能属性字段到名字的对应缓存
	public Dictionary<string, int> MartialMovesPropertyNameMap;	// 动作属性字段到名字的对应缓存
	public float[] EnforceFactorTable; // 动作强化的公共系数表
	public int[] DamageFactorTable;
	/// <summary>
	/// Keyed by an integer ID, like SkillTypeInfoMap; every field here stays null until something
	/// assigns it.
	/// </summary>
	public Dictionary<int, MartialMovesPropertyInfo> MovesPropertyInfoMap;
}
