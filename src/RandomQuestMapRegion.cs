using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 퀘스트에서 사용할 맵 영역
/// </summary>
[Serializable]
public class RandomQuestMapRegion
{
    public RandomQuestMapRegionType Type;
    /// <summary>
    /// Index into the quest's EntityInfoList, used when the region is tied to an entity.
    /// </summary>
    public int EntityIdx;
    public List<MapRegion> MapRegionWeightList;
}
