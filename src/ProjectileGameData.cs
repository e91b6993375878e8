/*
 * Projectile definitions keyed by decimal ID string, plus the counter AddProjectile assigns IDs
 * from.
 */
using System.Collections.Generic;

public class ProjectileGameData
{
	public Dictionary<string, ProjectileInfo> ProjectileInfoMap;
	public int NextID;
}
