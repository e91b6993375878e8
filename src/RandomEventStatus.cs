/// <summary>
/// 随机事件状态
/// </summary>
public enum RandomEventStatus
{
	/// <summary>
	/// NotTriggered is 0, the default for an unset status.
	/// </summary>
	NotTriggered, // 未触发
	Triggered, // 已触发
    NotFinished, // 未完成
    Finished, // 已完成
}
