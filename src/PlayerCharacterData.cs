using System.Collections.Generic;

/// <summary>
/// Per-character saved state. The dictionaries may be null until they are filled, so readers should
/// expect that.
/// </summary>
public class PlayerCharacterData
{
    /// <summary>
    /// 加入日期
    /// </summary>
    public string JoinDate;
    /// <summary>
    /// 技能数据
    /// </summary>
    public SkillData[] skillDatas;
    /// <summary>
    /// 角色特殊设定数据
    /// </summary>
    public CharacterSettingData[] characterSettings;
    /// <summary>
    /// 每个门人一天可赠送的次数配置
    /// </summary>
    public Dictionary<int, int> AddGiftCount;
    /// <summary>
    /// 道具CD
    /// </summary>
    public Dictionary<string, int> ItemCooldownMap;
    /// <summary>
    /// 角色特性解锁存储
    /// </summary>
    public Dictionary<int, bool> CharacteristicUnlockMap;
    /// <summary>
    /// 潜力
    /// </summary>
    public float Potential;
    /// <summary>
    /// 持续修行中的武功ID
    /// </summary>
    public string mTrainingMartialID;
}
