/// <summary>
/// One appearance window for CanAppear: start date, length in quarters, percent chance.
/// </summary>
public class TimeTable
{
	public GameDateTime DateTime;
	public int Duration;
	public int Probability;
}
