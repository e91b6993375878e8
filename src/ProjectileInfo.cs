/*
 * Plain data record for a projectile, holding an ID, a name, an asset name and a speed.
 */
using ByTheTale.StateMachine;
using UnityEngine;

public class ProjectileInfo
{
    public int ID;
    public string Name;
    public string AssetName;
    public int Speed;
}
