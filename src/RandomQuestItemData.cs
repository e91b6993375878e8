using System;
using UnityEngine;

/// <summary>
/// 생성된 아이템 데이터
/// </summary>
[Serializable]
public class RandomQuestItemData
{
    /// <summary>
    /// ItemInfoID and ItemDataID together identify which info entry and which picked item this
    /// record came from.
    /// </summary>
    public string ItemInfoID;
    public int ItemDataID;
    public int Amount;
}
