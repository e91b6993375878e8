/// <summary>
/// The flag a research turns on once it is completed.
/// </summary>
public class TechGameFlagEffect
{
    public string ModuleId;
    public string ItemId;
}
