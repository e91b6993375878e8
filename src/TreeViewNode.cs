using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One shown node of a TreeView, on its own object under its parent node.
/// </summary>
public class TreeViewNode : MonoBehaviour
{
    public TreeView mTreeView;
    public TreeViewData Data;
    public TreeViewNode Parent;
    public List<TreeViewNode> Children = new List<TreeViewNode>();
    public string mText;
    /// <summary>
    /// Where the node's text is edited.
    /// </summary>
    public InputField mEditInputField;
    /// <summary>
    /// Expands (on) or collapses the node's children.
    /// </summary>
    public Toggle mCollapseToggle;

    /// <summary>
    /// The node's click: selects it.
    /// </summary>
    public void OnClick()
    {
        mTreeView.Select(this);
    }
}
