/*
 * Serializable quest definition that pairs weighted spawn settings with its own localized text.
 * Text lookups read the language data stored by SetLanguageData, whose child map is keyed by stage
 * index as a string, so that setter must run before any getter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RandomQuestInfo
{
    public string ID;
    public RandomQuestAttribute Attributes;
    public string Name;
    public int Weight;
    public int DurationMin;
    public int DurationMax;
    public List<RandomQuestStage> QuestStages;
    public List<RandomQuestEntityInfo> EntityInfoList;
    public List<RandomQuestMapRegion> MapRegionList;
    public List<RandomQuestItemInfo> RandomItemList;
    public List<RandomQuestTriggerInfo> TriggerList;
    /// <summary>
    /// Set only through SetLanguageData and read without a null check.
    /// </summary>
    private LanguageData mLanguageData;
    public LanguageData GetLanguageData() => mLanguageData;
    public void SetLanguageData(LanguageData languageData) => mLanguageData = languageData;
    
    public LanguageData GetStageLanguageData(int questStage)
    {
        mLanguageData.ChildMap.TryGetValue(questStage.ToZstring(), out var stageLanguageData);
        return stageLanguageData;
    }
    
    public string GetAskDesc()
    {
        return mLanguageData.GetText("AskDesc");
    }
    
    public string GetGenDesc()
    {
        return mLanguageData.GetText("GenDesc");
    }

    public string GetStageMsgText(int stageIdx, string key)
    {
        using (Zstring.Block())
        {
            // Stage 2 looks up child key "2"; a missing stage returns null instead of throwing.
            if (mLanguageData.ChildMap.TryGetValue((string)(Zstring)stageIdx, out var stageData))
            {
                return stageData.GetText(key);
            }
        }

        return null;
    }

    public void RemoveStageMsgText(int stageIdx, string key)
    {
        using (Zstring.Block())
        {
            if (mLanguageData.ChildMap.TryGetValue((string)(Zstring)stageIdx, out var stageData))
            {
                // Edits the stage data in place, so later lookups of this key in Map no longer
                // find it.
                stageData.Map.Remove(key);
            }
        }
    }

    public bool CheckAttributes(RandomQuestAttribute attribute)
    {
        // True only when every requested flag is set: if Attributes holds flags A and B, asking
        // for A passes while asking for A plus C fails; an empty mask always passes.
        return (Attributes & attribute) == attribute;
    }
}
