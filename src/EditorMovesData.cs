/// <summary>
/// A move in the martial skill editor's move trees.
/// </summary>
public class EditorMovesData : ITreeViewData
{
	public string SkillID;
	public int MovesID;

	public TreeViewData Convert()
	{
		return new TreeViewData(this, false, TreeViewAttributes.Remove | TreeViewAttributes.Copy | TreeViewAttributes.Drag);
	}

	public string GetID()
	{
		return MovesID.ToString();
	}

	public string GetText()
	{
		return MartialSkillModel.Instance.GetSkillInfoByID(SkillID).GetMovesText(MovesID, "Name");
	}

	public bool CanAddData(TreeViewData treeViewData)
	{
		return false;
	}
}
