/*
 * Quest definitions with stages, saved quest progress with accepted IDs, and the starting quest
 * ID.
 */
using System.Collections.Generic;

public class QuestExcelInfo
{
	public string ID;
	public string Name;
	public List<QuestExcelStage> QuestStages;
}

public class QuestUserData
{
	public Dictionary<string, QuestData> QuestDataMap;
	public List<string> AcceptedQuestList;
}
public class QuestGameData
{
	public string StartQuestID;
}
