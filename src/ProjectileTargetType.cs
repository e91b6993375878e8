/// <summary>
/// 投掷物的目标类型
/// </summary>
public enum ProjectileTargetType
{
    /// <summary>
    /// 目标物体
    /// </summary>
    TransTarget,
    /// <summary>
    /// 坐标
    /// </summary>
    PosTarget,
}
