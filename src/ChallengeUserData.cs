/// <summary>
/// A save's challenger: its level, entity, when it leaves (-1: none) and when the next one comes.
/// </summary>
public class ChallengeUserData
{
    public int QuestLevel;
    public string EntityID;
    public int EndTime;
    public int NextQuestTime;
}
