/// <summary>
/// A countdown in game seconds: it began at StartTime and lasts TimeCost.
/// </summary>
public class CountdownData
{
    public double StartTime;
    public double TimeCost;
}
