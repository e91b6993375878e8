/// <summary>
/// Per-user tips record; it declares no fields and holds no state.
/// </summary>
public class TipsUserData
{
    public TipsUserData()
    {
    }
}
