using System.Collections.Generic;

/// <summary>
/// The trigger editor's pending state: IDs of the triggers removed since the last save.
/// </summary>
public class TriggerEditorModel : Singleton<TriggerEditorModel>
{
    public List<string> NeedDeleteList = new List<string>();
}
