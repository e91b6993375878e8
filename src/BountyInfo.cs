/*
 * Bounty definition with duration and level ranges, rewards, coagent counts and position lists,
 * plus attached language data that supplies its texts.
 */
using System.Collections.Generic;

public class BountyInfo
{
	public string                          ID;
	public int                             DurationMin;
	public int                             DurationMax;
	public int                             MinLevel;
	public int                             MaxLevel;
	public List<BountyReward>       Rewards;
	public List<int>                   CoagentCountList;
	public Dictionary<string, List<string>> PositionMap;

	private LanguageData mLanguageData;

	public LanguageData GetLanguageData()
	{
		return this.mLanguageData;
	}

	public void SetLanguageData(LanguageData languageData)
	{
		this.mLanguageData = languageData;
	}

	/// <summary>
	/// SetLanguageData must have been called first; the three text getters read the keys Desc,
	/// EntityDesc and CoagentDesc.
	/// </summary>
	public string GetDesc()
	{
		return mLanguageData.GetText("Desc");
	}
	
	public string GetEntityDesc()
	{
		return mLanguageData.GetText("EntityDesc");
	}
	
	public string GetCoagentDesc()
	{
		return mLanguageData.GetText("CoagentDesc");
	}
}
