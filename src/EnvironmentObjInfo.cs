using System.Collections.Generic;

/// <summary>
/// An environment object's template: its editor catalog and comment, the special interactions it
/// offers when on and when off, and its texts (the EnvironmentObjText names).
/// </summary>
public class EnvironmentObjInfo : ITreeViewData
{
    public string ID;
    public string Catalog;
    public string Comment;
    public List<string> OnSpecialInteractions;
    public List<string> OffSpecialInteractions;
    private LanguageData mLanguageData;

    public LanguageData GetLanguageData()
    {
        return mLanguageData;
    }

    public void SetLanguageData(LanguageData languageData)
    {
        mLanguageData = languageData;
    }

    public string GetLanguageText(string key)
    {
        return mLanguageData.GetText(key);
    }

    public TreeViewData Convert()
    {
        return new TreeViewData(this, false, TreeViewAttributes.Drag);
    }

    public string GetID()
    {
        return ID;
    }

    public string GetText()
    {
        return ID + "- " + GetLanguageText("DefaultName");
    }

    public bool CanAddData(TreeViewData treeViewData)
    {
        return false;
    }
}
