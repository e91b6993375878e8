/*
 * Loads skill game data when the "LoadGameData" event fires, after Init has set the log service
 * and the data name, and looks up skill entries by ID.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;

public class SkillGameData
{
    public int MaxLevel;
    public List<SkillInfo> SkillList;
}

public class SkillModel : ModelBase<SkillModel>
{
    private ILogService mLogService;
    public SkillGameData mGameData;

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Skill";

        EventDispatcher.AddListener("LoadGameData", LoadGameData);
    }
    public void LoadGameData()
    {
        mGameData = DataManager.Instance.Load<SkillGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }
    /// <summary>
    /// Scans the list in order and returns the first entry whose Type equals SkillID, or null if
    /// none matches; mGameData must already be loaded.
    /// </summary>
    public SkillInfo GetSkillInfoByID(int SkillID)
    {
        for (int i = 0; i < mGameData.SkillList.Count; i++)
        {
            SkillInfo skillInfo = mGameData.SkillList[i];
            if (skillInfo.Type == SkillID)
            {
                return skillInfo;
            }
        }
        return null;
    }
}
