using System.Collections.Generic;

/// <summary>
/// The research IDs that make up the tree, in order.
/// </summary>
public class TechTreeInfo
{
    public List<string> ResearchInfoList = new List<string>();
}
