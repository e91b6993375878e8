/// <summary>
/// What a save slot shows: school, leader, game date and the real time it was saved.
/// </summary>
public class ArchieveData
{
    public string SchoolName;
    public string LeaderName;
    public string GameTime;
    public string SaveTime;
}
