/*
 * Plain data for a stealth skill: command type, default and current cooldown, and range.
 */
using UnityEngine;

public class StealthSkill
{
    public StealthCommandType type;
    public int DefaultCoolDown;
    public int coolDown;
    public int range;
}
