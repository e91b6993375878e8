using System.Collections.Generic;

/// <summary>
/// 配方游戏数据
/// </summary>
public class RecipeGameData
{
    /// <summary>
    /// 配方信息字典
    /// </summary>
    public Dictionary<int, RecipeInfo> RecipeInfoMap;

    /// <summary>
    /// 下次配方ID
    /// </summary>
    public int NextID;

    /// <summary>
    /// 科技解锁配方ID的字典
    /// key: 研究信息ID
    /// value: 配方ID列表
    /// </summary>
    public Dictionary<string, List<int>> TechUnlockMap;

    /// <summary>
    /// 配方子类型信息字典,
    /// key: 子类型ID
    /// value: 子类型信息
    /// </summary>
    public Dictionary<int, RecipeTypeInfo> TypeInfoMap;
}
