/*
 * Battle definition loaded by ID, with its scene, its type and the entities taking part.
 */
using System.Collections.Generic;

public class BattleInfo
{
	public int ID;
	public int NameID;
	public int SceneID;
	public int Type;
	public List<BattleEntity> EntityList;
}
