/*
 * Plain data for stealth map flags and traps, each placed at a grid position.
 */
using UnityEngine;

public class StealthFlagData
{
    public StealthFlagType type;
    public Vector2Int pos;
}

public class StealthTrapData
{
    public Vector2Int pos;
    public int Range;
}
