/*
 * Holds editable projectile definitions in game data. AddProjectile creates entries in memory
 * only, SaveInfo writes them out, and Revert reloads from storage, discarding unsaved changes.
 * Lookups turn the int ID into the same decimal string used as the map key, so GetProjectileInfo
 * returns null for an unknown ID.
 */
using System.Collections.Generic;
using CF;

public class ProjectileModel : ModelBase<ProjectileModel>
{
	ILogService mLogService = null;
	public ProjectileGameData mGameData = null;

	public void Init(ILogService logService)
	{
		base.Init();
		mLogService = logService;

		mName = "Projectile";
		CF.Events.EventDispatcher.AddListener("LoadGameData", LoadGameData);
	}

	public void LoadGameData()
	{
		mGameData = DataManager.Instance.Load<ProjectileGameData>(mName, DataType.Game);
		if (mGameData == null)
		{
			mLogService.LogError(mName + "Model 游戏数据加载失败");
			// The new data object starts with an empty map.
			mGameData = new ProjectileGameData();
			mGameData.ProjectileInfoMap = new Dictionary<string, ProjectileInfo>();
			// Writing the empty data at once lets the next load find it instead of failing again.
			SaveInfo();
		}
	}

	public void SaveInfo()
	{
		DataManager.Instance.Save(mName, mGameData, DataType.Game);
	}

	public void Revert()
	{
		LoadGameData();
	}

	public Dictionary<string, ProjectileInfo> GetProjectileMap()
	{
		return mGameData.ProjectileInfoMap;
	}

	public ProjectileInfo GetProjectileInfo(int projectileID)
	{
		ProjectileInfo projInfo;
		mGameData.ProjectileInfoMap.TryGetValue(projectileID.ToString(), out projInfo);
		return projInfo;
	}

	public ProjectileInfo AddProjectile()
	{
		var newProjectileInfo = new ProjectileInfo();
		// Post-increment: the new entry takes the current NextID and the counter moves past it.
		newProjectileInfo.ID = mGameData.NextID++;
		newProjectileInfo.Name = "";
		newProjectileInfo.AssetName = "";
		newProjectileInfo.Speed = 1;
		mGameData.ProjectileInfoMap[newProjectileInfo.ID.ToString()] = newProjectileInfo;
		return newProjectileInfo;
	}
}
