/// <summary>
/// What a research adds to one value once it is completed.
/// </summary>
public class TechGameValueEffect
{
    public string ModuleId;
    public string ItemId;
    public float Ratio;
    public float Addition;
}
