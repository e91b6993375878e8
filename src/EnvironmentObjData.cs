/// <summary>
/// One environment object in the world: which info it is and whether it is switched on.
/// </summary>
public class EnvironmentObjData
{
    public int ID;
    public string InfoID;
    public bool IsOn;
}
