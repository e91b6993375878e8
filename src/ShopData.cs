/*
 * Plain data classes for shops: the fixed shop settings and templates, the items a shop may sell,
 * and a shop's money and stock at run time. Alongside them is RandomEvent, which holds a
 * random-quest ID and a status for a crop's event.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class RandomEvent
{
    // A crop's event type when it has no event (a FarmModel value).
    public const int None = -1;
    public int RandomQuestID;
    public int Status;
}

public class ShopItem
{
    public string InfoID;
    public int MinAmount;
    public int MaxAmount;
    public float Probability;
    public int Season;
}

public class ShopTemplate
{
    public int Type;
    public int MaxGoodCount;
    public List<float> PurchasePriceRatios;
    public List<ShopItem> GoodsList;
}

public class ShopInfo
{
    public int Type;
    public bool UseTemplate;
    public bool PurchasePlayerItem;
    public int MaxMoney;
    public List<ShopItem> GoodsList;
    public int RefreshInterval;
}

public class ShopData
{
    public int CurrentMoney;
    public List<int> GoodsList;
    public int NextRefreshTime;
}
