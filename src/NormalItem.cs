/// <summary>
/// A fixed reward: an item kind and an amount.
/// </summary>
public class NormalItem
{
    public string InfoID;
    public int MaxAmount;
}
