using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 유저 데이터
/// </summary>
[Serializable]
public class RandomQuestUserData
{
    public Dictionary<int, RandomQuestData> QuestDataMap; // 만들어진 퀘스트 데이터들
    public int NextQuestID; // 다음에 만들 퀘스트의 ID
    /// <summary>
    /// Maps a trigger ID to the key of its quest in QuestDataMap.
    /// </summary>
    public Dictionary<int, int> TriggerQuestMap; // 특정 触发ID와 연관된 퀘스트 매핑
    public Dictionary<string, int> EntityQuestMap; // Entity와 연관된 퀘스트 매핑
    /// <summary>
    /// Interval until the next quest is generated.
    /// </summary>
    public int NextGenInterval;
}
