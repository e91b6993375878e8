/*
 * Runtime quest definition whose texts come from a LanguageData given to SetLanguageData, which
 * must be called before GetName or GetStageLanguageData. Stage texts are child entries keyed by
 * Extension.ToZstring of the stage number; a missing stage gives null.
 */
using System.Collections.Generic;

public class QuestInfo
{
	public string ID;
	public List<QuestStage> QuestStages;
	LanguageData mLanguageData;

	public LanguageData GetLanguageData()
	{
		return mLanguageData;
	}

	public void SetLanguageData(LanguageData languageData)
	{
		mLanguageData = languageData;
	}

	public string GetName()
	{
		return mLanguageData.GetText("Name");
	}

	public LanguageData GetStageLanguageData(int questStage)
	{
		var zstring = Extension.ToZstring(questStage);
		LanguageData languageData;
		mLanguageData.ChildMap.TryGetValue(zstring, out languageData);
		return languageData;
	}
}
