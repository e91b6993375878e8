/*
 * Builds one node GameObject for each TreeViewData, mirroring its children recursively, and tracks
 * the root nodes and one selected node. Show rebuilds everything from a list. AddNode and
 * RemoveNode keep the node tree and the data's parent links in step. Select reports the chosen
 * data through onClick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The editors' tree control: shows TreeViewData as nodes, keeps the selection and reports clicks,
/// text edits and drags.
/// </summary>
public class TreeView : MonoBehaviour
{
    public UnityEvent<TreeViewData> onClick = new UnityEvent<TreeViewData>();
    public UnityEvent<TreeViewData> onEndEditItem = new UnityEvent<TreeViewData>();
    /// <summary>
    /// Dragged data, its old parent, its new parent and its new index.
    /// </summary>
    public UnityEvent<TreeViewData, TreeViewData, TreeViewData, int> onNodeDragEnd = new UnityEvent<TreeViewData, TreeViewData, TreeViewData, int>();
    public List<TreeViewNode> mRootNodes = new List<TreeViewNode>();
    private TreeViewNode mSelectedNode;

    public void Show(List<TreeViewData> dataList, bool isExpand = false)
    {
        // Destroying the roots also removes their child nodes, which are parented under them.
        // Destroy takes effect at the end of the frame.
        foreach (var node in mRootNodes)
            Destroy(node.gameObject);
        mRootNodes.Clear();
        mSelectedNode = null;
        foreach (var data in dataList)
            AddNode(data);
    }

    /// <summary>
    /// Shows the data, with its children, under the parent node (null: as a root).
    /// </summary>
    public TreeViewNode AddNode(TreeViewData data, TreeViewNode parent = null)
    {
        var go = new GameObject(data.mContent.GetID());
        go.transform.SetParent(parent != null ? parent.transform : transform);
        var node = go.AddComponent<TreeViewNode>();
        node.mTreeView = this;
        node.Data = data;
        node.Parent = parent;
        node.mText = data.mContent.GetText();
        node.mEditInputField = go.AddComponent<UnityEngine.UI.InputField>();
        node.mCollapseToggle = go.AddComponent<UnityEngine.UI.Toggle>();
        if (parent != null)
        {
            parent.Children.Add(node);
            // Reparents the data only when its parent differs, so data that is already under this
            // parent is left unchanged.
            if (data.mParent != parent.Data)
                data.SetParent(parent.Data);
        }
        else
        {
            mRootNodes.Add(node);
        }
        // Iterates a snapshot of the children, so changes to mChildren during the recursive calls
        // cannot break the loop.
        foreach (var child in data.mChildren.ToArray())
            AddNode(child, node);
        return node;
    }

    public void RemoveNode(TreeViewNode node)
    {
        if (node.Parent != null)
            node.Parent.Children.Remove(node);
        else
            mRootNodes.Remove(node);
        // The data is detached as well, so its parent link matches the removed node.
        node.Data.SetParent(null);
        if (mSelectedNode == node)
            mSelectedNode = null;
        Destroy(node.gameObject);
    }

    public void RemoveNode(TreeViewData data)
    {
        var node = GetNodeByData(data);
        if (node != null)
            RemoveNode(node);
    }

    public TreeViewNode GetSelectedNode()
    {
        return mSelectedNode;
    }

    public TreeViewNode GetNodeByData(TreeViewData data)
    {
        // GetComponentsInChildren skips inactive objects by default, so a node on an inactive
        // object is not found and null is returned.
        foreach (var node in GetComponentsInChildren<TreeViewNode>())
        {
            if (node.Data == data)
                return node;
        }
        return null;
    }

    public void Select(TreeViewNode node)
    {
        mSelectedNode = node;
        // onClick fires on every Select, even when the node was already selected.
        onClick.Invoke(node.Data);
    }

    public void UpdateSelectedNodeText()
    {
        // Call this after the content's text changes; only the selected node is refreshed.
        if (mSelectedNode != null)
            mSelectedNode.mText = mSelectedNode.Data.mContent.GetText();
    }
}
