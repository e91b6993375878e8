using System.Collections.Generic;

/// <summary>
/// A flag's state in a save: on once any of its research is completed.
/// </summary>
public class TechUserBool
{
    public string valueId;
    public bool completed;
    public bool defaultValue;
    public List<TechResearchData> researchList;
}
