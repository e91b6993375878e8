/// <summary>
/// 任务组件类型
/// </summary>
public enum TriggerComponentType
{
	Event,
	Condition,
	Action,

	/// <summary>
	/// Count equals 3: Event 0, Condition 1, Action 2.
	/// </summary>
	Count
}
