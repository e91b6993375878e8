using System.Collections.Generic;

/// <summary>
/// A node's data in the editors' tree control: the content it shows, its children, whether it
/// starts expanded and what the editor may do with it.
/// </summary>
public class TreeViewData
{
    public ITreeViewData mContent;
    public bool mIsExpand;
    public TreeViewAttributes mAttributes;
    public TreeViewData mParent;
    public List<TreeViewData> mChildren = new List<TreeViewData>();

    public TreeViewData(ITreeViewData content, bool isExpand, TreeViewAttributes attributes)
    {
        mContent = content;
        mIsExpand = isExpand;
        mAttributes = attributes;
    }

    /// <summary>
    /// Moves this data under the parent, at the index (-1: last).
    /// </summary>
    public void SetParent(TreeViewData parent, int index = -1)
    {
        if (mParent != null)
            mParent.mChildren.Remove(this);
        mParent = parent;
        if (parent == null)
            return;
        if (index < 0 || index > parent.mChildren.Count)
            parent.mChildren.Add(this);
        else
            parent.mChildren.Insert(index, this);
    }

    public bool CheckAttributes(TreeViewAttributes attributes)
    {
        return (mAttributes & attributes) == attributes;
    }
}
