/// <summary>
/// A save's state of one research.
/// </summary>
public class TechResearchData
{
    public string InfoID;
    public ResearchStatus status;
    public float Progress;

    /// <summary>
    /// Adds this research's effects on the value to ration and addition.
    /// </summary>
    public void GetRationAndAddition(string valueId, ref float ration, ref float addition)
    {
        var info = TechnologyModel.Instance.GetResearchInfoById(InfoID);
        foreach (var effect in info.ValueList)
        {
            if (effect.ItemId == valueId)
            {
                ration += effect.Ratio;
                addition += effect.Addition;
            }
        }
    }
}
