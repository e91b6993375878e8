/// <summary>
/// Configured battle action; BattleEntity.SetCommonActionCD adds its Cooldown to the current turn.
/// </summary>
public class CommonBattleAction
{
	public CommonBattleActionType Type;
	public int NameID;
	public int DescID;
	public string MartialID; // 归属武功，当取值为空的时候，说明是通用动作
	public int AnimID;
	public int Cooldown; // 冷却时间
}
