using UnityEngine;

public class StealthGrid
{
    public Vector2Int pos; // 地图位置
    public StealthObjType type; // 格子类型
    public bool isWall; // 是否是墙
    
    public StealthGridStatus visible; // 最后倾向于去显示的状态
    /// <summary>
    /// A count, not a flag: overlapping sight ranges each add to it.
    /// </summary>
    public int inSight; // 在视线中的次数
}
