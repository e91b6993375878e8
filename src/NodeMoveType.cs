/// <summary>
/// 移动类型：分为上中下
/// </summary>
public enum NodeMoveType
{
    /// <summary>
    /// Numbered by position: Up 0, Middle 1, Down 2.
    /// </summary>
    Up,
    Middle,
    Down,
}
