using System.Collections.Generic;

/// <summary>
/// A scripted rule: when one of its events happens and all its conditions hold, its actions run.
/// Stored at Trigger/&lt;ID&gt;/&lt;ID&gt;; its texts are its language data.
/// </summary>
public class Trigger : IModifierIDCheck
{
    public string ID;
    public string TriggerName;
    public string Comment;
    public bool Enable;
    public List<CustomFunction> mEvents;
    public List<CustomFunction> mConditions;
    public List<CustomFunction> mActions;

    private LanguageData mLanguageData;

    public LanguageData GetLanguageData()
    {
        return mLanguageData;
    }

    public void SetLanguageData(LanguageData languageData)
    {
        mLanguageData = languageData;
    }

    public bool UpdateModifierID(string oldID, string newID)
    {
        bool changed = false;
        foreach (var list in new[] { mEvents, mConditions, mActions })
        {
            foreach (var function in list)
            {
                changed |= function.UpdateModifierID(oldID, newID);
            }
        }
        return changed;
    }
}
