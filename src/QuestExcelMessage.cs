/// <summary>
/// One quest message: an entity info ID, a text ID and inline text.
/// </summary>
public class QuestExcelMessage
{
	public string EntityInfoID;
	public string TextID;
	public string Text;
}
