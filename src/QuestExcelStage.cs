/*
 * One quest stage definition: messages, end flag, prestige and potential gains, and integer
 * alliance relation pairs.
 */
using System.Collections.Generic;

public class QuestExcelStage
{
	public string StageID;
	public string Desc;
	public List<QuestExcelMessage> MessageList;
	public bool EndStage;

	public string Name;
	public int GainPrestige;
	public int GainPotential;
	public List<WritableKeyValuePair<int, int>> AllianceRelations;
}
