/*
 * Shows a named group of map entities as a node in an editor tree view. Convert builds this node,
 * looks up each listed ID through the MapEntityModel singleton and attaches each converted entity
 * as a child. CanAddData accepts every node.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapEntityEditorCatalog : ITreeViewData
{
    public string Name;

	public List<string> EntityInfoIDList;


    public string GetID()
    {
        // The catalog has no ID of its own and is identified in the tree only by the Name that
        // GetText returns.
        return string.Empty;
    }

    public TreeViewData Convert()
    {
        TreeViewData result = new TreeViewData(this, false, TreeViewAttributes.AddChild);
        var entityInfoIDList = EntityInfoIDList;
        foreach (var entityInfoID in entityInfoIDList)
        {
            // Children are attached in list order.
            SingletonMonoBehaviour<MapEntityModel>.Instance.GetEntityInfo(entityInfoID).Convert().SetParent(result, -1);
        }
        
        return result;
    }

    public string GetText()
    {
        return Name;
    }

    public bool CanAddData(TreeViewData treeViewData)
    {
        return true;
    }
}
