using System;
using UnityEngine;

/// <summary>
/// 퀘스트에서 사용할 맵 영역 데이터
/// </summary>
[Serializable]
public class RandomQuestMapRegionData
{

}
