/// <summary>
/// A numeric value that research raises: default × (1 + ratio) + addition.
/// </summary>
public class TechValueItem : TechItem
{
    public float defaultValue;
}
