/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum StealthCommandType
{
    Dash = 0,  // 冲锋
    Scout = 1, // 侦查
    Trap = 2,  // 陷阱
    Move = 3,//普通移动
    /// <summary>
    /// None is 4, not 0, so an unset command defaults to Dash.
    /// </summary>
    None = 4, // 无
}

/// <summary>
/// 提示标记：状态
/// </summary>
public enum StealthFlagType
{
    Start, // 开始
    Item, // 物品
    Target, // 目标
}

/// <summary>
/// 敌人状态
/// </summary>
public enum StealthEnemyStatus
{
    Idle, // 待机
    Warn, // 警戒
    Active, // 活跃
}

/// <summary>
/// 物体种类
/// </summary>
public enum StealthObjType
{
    Normal, // 普通
    Start, // 开始
    Target, // 目标
}

/// <summary>
/// 网格状态
/// </summary>
public enum StealthGridStatus
{
    NotVisible, // 还未被发现(完全黑暗)
    Fog, // 被发现过（迷雾）
    Visible, // 发现（可移动可攻击）
    OnVision, // 被怪物看到（可移动可攻击）
}

/// <summary>
/// 潜入关卡状态
/// </summary>
public enum StealthGameStatus
{
    /// <summary>
    /// NotStart is 0, so a new status starts before the game begins.
    /// </summary>
    NotStart, // 还没开始
    Start, // 游戏开始
    WaitForOperation, // 等待玩家操作
    TurnChange, // 回合交替
    GameEnd, // 游戏结束
}
