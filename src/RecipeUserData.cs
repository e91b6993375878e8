using System.Collections.Generic;

/// <summary>
/// 配方用户数据
/// </summary>
public class RecipeUserData
{
    /// <summary>
    /// 已收集配方数据
    /// </summary>
    public Dictionary<int, List<int>> CollectedRecipeMap;
}
