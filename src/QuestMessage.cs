/// <summary>
/// One quest message reference: an entity info ID and a text ID.
/// </summary>
public class QuestMessage
{
	public string EntityInfoID;
	public string TextID;
}
