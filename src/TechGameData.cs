using System.Collections.Generic;

/// <summary>
/// The technology config: every value and flag that research can raise, and the tree.
/// </summary>
public class TechGameData
{
    public Dictionary<string, TechValueItem> ValueMap = new Dictionary<string, TechValueItem>();
    public Dictionary<string, TechFlagItem> FlagMap = new Dictionary<string, TechFlagItem>();
    public TechTreeInfo TreeInfo;
}
