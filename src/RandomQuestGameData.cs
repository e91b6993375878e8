using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 게임 데이터
/// </summary>
[Serializable]
public class RandomQuestGameData
{
    /// <summary>
    /// Interval range from which the next generation gap is picked.
    /// </summary>
    public int QuestGenIntervalMin; // 퀘스트 생성 최소 간격
    public int QuestGenIntervalMax; // 퀘스트 생성 최대 간격
    public int MaxQuestAmount; // 퀘스트 생성 최대 수
    public List<int> MapRegionDescTextList;
}
