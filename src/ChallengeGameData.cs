/// <summary>
/// Challenger settings: the kinds, the rewards by level, where they appear, how long they stay
/// and how often they come (in quarters).
/// </summary>
public class ChallengeGameData
{
    public ChallengerInfo[] ChallengerInfoTable;
    public ChallengeLevelInfo[] ChallengeLevelInfoTable;
    public string StartLocationID;
    public string StartRegionID;
    public int Duration;
    public int Interval;
}
