using System.Collections.Generic;

/// <summary>
/// 配方信息: the item a recipe makes, the materials it uses, the skill level and work it needs,
/// and the decorations its building must hold.
/// </summary>
public class RecipeInfo
{
    public int ID;
    public int RecipeType;
    public Dictionary<string, int> Materials;
    public string ItemInfoID;
    public int RequiredSkillLevel;
    public int WorkToMake;
    public int Amount;
    public List<string> RelyDecorations;
}
