/*
 * Runtime stage of a quest: messages, end flag, prestige and potential gains, alliance pairs.
 */
using System.Collections.Generic;

public class QuestStage
{
	public List<QuestMessage> MessageList;
	public bool EndStage;
	public string Name;
	public int GainPrestige;
	public int GainPotential;
	public List<WritableKeyValuePair<int, int>> AllianceRelations;
}
