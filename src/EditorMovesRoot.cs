/// <summary>
/// A root of the martial skill editor's move trees: the moves of one skill type.
/// </summary>
public class EditorMovesRoot : ITreeViewData
{
	public int SkillType;

	public TreeViewData Convert()
	{
		return new TreeViewData(this, true, TreeViewAttributes.AddChild);
	}

	public string GetID()
	{
		return SkillType.ToString();
	}

	public string GetText()
	{
		return Singleton<LocalizationManager>.Instance.GetText(MartialSkillModel.Instance.GetSkillTypeInfo(SkillType).NameID);
	}

	public bool CanAddData(TreeViewData treeViewData)
	{
		return treeViewData.mContent is EditorMovesData;
	}
}
