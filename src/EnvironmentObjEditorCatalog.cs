/*
 * Groups environment object templates under one catalog name in the editor tree. Convert builds
 * the catalog node and hangs a node for each listed template under it, and only template nodes may
 * be dropped onto it.
 */
using System.Collections.Generic;

/// <summary>
/// A catalog of environment objects in the editor's tree.
/// </summary>
public class EnvironmentObjEditorCatalog : ITreeViewData
{
    public string Name;
    public List<string> EnvObjInfoIDList;

    public TreeViewData Convert()
    {
        TreeViewData result = new TreeViewData(this, false, TreeViewAttributes.AddChild | TreeViewAttributes.EditText);
        foreach (var envObjInfoID in EnvObjInfoIDList)
        {
            // Each ID is looked up in EnvironmentObjModel, and the node built by that template's
            // own Convert is attached as a child.
            EnvironmentObjModel.Instance.GetEnvObjInfo(envObjInfoID).Convert().SetParent(result);
        }
        return result;
    }

    public string GetID()
    {
        return string.Empty;
    }

    public string GetText()
    {
        return Name;
    }

    public bool CanAddData(TreeViewData treeViewData)
    {
        return treeViewData.mContent is EnvironmentObjInfo;
    }
}
