using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 랜덤퀘스트에서 생성해줄 아이템 정보
/// </summary>
[Serializable]
public class RandomQuestItemInfo
{
    /// <summary>
    /// Weights are relative to each other within this map, not percentages.
    /// </summary>
    public Dictionary<string, int> ItemWeightMap; // 아이템별 랜덤 확률
    public int MinAmount;
    public int MaxAmount;
    public RandomQuestItemPlaceType PlaceType;
    /// <summary>
    /// Which of these two indexes applies depends on PlaceType.
    /// </summary>
    public int PlaceEntityIdx;
    public int PlaceMapRegionIdx;
}
