/// <summary>
/// 随机任务实体源
/// </summary>
public enum RandomQuestEntityType
{
    RandomIdleMan, // 随机在野武林人
    EntityInfo, // 特定的实体信息
    EntityData, // 指定的实体数据
    /// <summary>
    /// Count equals 3, the number of entity sources.
    /// </summary>
    Count
}
