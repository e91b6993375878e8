/*
 * Battle configuration loaded by BattleModel.LoadGameData: team size, the SP cap, damage
 * description tables, common actions indexed by action type, and text ID arrays from which parry
 * messages are picked at random.
 */
using System.Collections.Generic;

public class BattleGameData
{
	public int TeamMemberMaxCount;
	public int ParryTextID;
	public int DodgeTextID;
	public int ForceResistTextID;
	public int SPMax;
	public Dictionary<string, List<DamageInfo>> DamageInfoListMap; // Key：伤害类型
	public List<DamageStatusInfo> DamageStatusInfoList;
	public List<CommonBattleAction> CommonBattleActions;
	public int[] WeaponParryMsg;
	public int[] UnarmedParryMsg;
	public int[] WeaponParryHiddenMsg;
	public int[] UnarmedParryHiddenMsg;
	public List<string> HurtAnimSlot;
	public List<string> BattleBGList;
}
