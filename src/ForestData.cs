/// <summary>
/// Holds a single integer ID and no other state.
/// </summary>
public class ForestData
{
    public int ID;
}
