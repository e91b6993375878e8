/// <summary>
/// 潜入游戏配置
/// </summary>
public struct StealthGameConfig
{
    /// <summary>
    /// Assigning this struct copies its three fields as one value.
    /// </summary>
    public StealthGameLevelInfo LevelInfo;
    public int DashCooldown;
    public int DashRange;
}
