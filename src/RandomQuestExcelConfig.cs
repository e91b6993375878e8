/*
 * Plain data holders for random-quest configuration: stages carry a predecessor, an end flag,
 * index fields, an interaction type, weighted messages and rewards.
 */
using System.Collections.Generic;

public class RandomStageMessage
{
    /// <summary>
    /// Maps each message text to an integer weight.
    /// </summary>
    public Dictionary<string, int> TextWeightMap;
}

public class RandomQuestStage
{
    public string Name;
    public int PreStage;
    public bool EndStage;

    public int EntityIdx;
    public int EventTriggerIdx;
    public int FinishTriggerIdx;
    public int DynamicTriggerIdx;
    public int ItemIdx;
    public RandomQuestInteractionType InteractionType;
    public List<RandomStageMessage> MessageList;

    public int RewardItemIdx;
    public int Prestige;
    public int Favor;
    public bool Repeat;
}

public class RandomQuestTriggerInfo
{
    public string TriggerID;
    public bool AutoRegister;
}
