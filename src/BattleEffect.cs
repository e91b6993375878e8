/*
 * BattleEffect has no members. BattleEffectConfig holds only plain effect settings.
 */
using UnityEngine;

public class BattleEffect
{
}

public class BattleEffectConfig
{
    public int Type;
    public string Name;
    public string Parent;
    public int Delay;
    public int Duration;
}
