/// <summary>
/// Saved progress of one quest: its ID and current stage number.
/// </summary>
public class QuestData
{
	public string ID;
	public int Stage;
}
