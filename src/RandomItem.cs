/// <summary>
/// A random reward: an item kind, the chance to get it and the range of its amount.
/// </summary>
public class RandomItem
{
    public string InfoID;
    public float Probability;
    public int MinAmount;
    public int MaxAmount;
}
