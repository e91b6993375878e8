/*
 * Plain data for the stealth player and each enemy: grid position, vision range and enemy state.
 */
using UnityEngine;

public class StealthPlayerData
{
    public Vector2Int pos;

    public int vision;
}

public class StealthEnemyData
{
    public Vector2Int pos;
    public int vision;
    public StealthEnemyStatus status;
    public int StatusCD; // 状态冷却时间
    public Vector2Int targetPos;
}
