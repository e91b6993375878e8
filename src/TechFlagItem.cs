/// <summary>
/// A switch that research turns on; a true default is on from the start.
/// </summary>
public class TechFlagItem : TechItem
{
    public bool defaultValue;
}
