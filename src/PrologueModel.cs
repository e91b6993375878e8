/*
 * Defines the prologue's text lists and loads them from game data on the LoadGameData event. On
 * failure the error is logged and mGameData stays null, so readers must check it before use.
 */
using System.Collections.Generic;
using CF;

public class PrologueDesc
{
	public int Type;
	public int TextID;
}

public class PrologueGameData
{
	public List<PrologueDesc> FirstSceneTexts;
	public List<PrologueDesc> SecondSceneTexts;

	public List<PrologueDesc> CreatedSchoolDescList;
	public List<PrologueDesc> GameOverDescList;
}

public class PrologueModel : ModelBase<PrologueModel>
{
	ILogService mLogService = null;
	public PrologueGameData mGameData = null;

	public void Init(ILogService logService)
	{
		base.Init();
		mLogService = logService;
		mName = "Prologue";
		CF.Events.EventDispatcher.AddListener("LoadGameData", LoadGameData);
	}

	public void LoadGameData()
	{
		mGameData = DataManager.Instance.Load<PrologueGameData>(mName, DataType.Game);
		if (mGameData == null)
		{
			mLogService.LogError(mName + "Model 游戏数据加载失败");
		}
	}
}
