using System.Collections.Generic;

/// <summary>
/// A value's current bonus in a save, summed from its completed research.
/// </summary>
public class TechUserNumeric
{
    public string valueId;
    public float ration;
    public float addition;
    public float defaultValue;
    public List<TechResearchData> researchList;
}
