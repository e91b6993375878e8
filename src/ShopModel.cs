using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class ShopModel : ModelBase<ShopModel>
{
    private ILogService mLogService;
    public ShopUserData mUserData;
    public ShopGameData mGameData;

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Shop";
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);

        EventDispatcher.AddListener("Time.OnQuarterChanged", OnQuarterChanged);
    }

    public void LoadGameData()
    {
        mGameData = DataManager.Instance.Load<ShopGameData>(mName, DataType.Game, -1);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    public void LoadUserData(int index)
    {
        mUserData = DataManager.Instance.Load<ShopUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            mUserData = new ShopUserData()
            {
                ShopDataMap = new Dictionary<string, ShopData>()
            };

            foreach (var pair in mGameData.ShopInfoMap)
            {
                mUserData.ShopDataMap[pair.Key] = new ShopData()
                {
                    CurrentMoney = pair.Value.MaxMoney,
                    NextRefreshTime = (int)TimeModel.Instance.TotalQuarters + pair.Value.RefreshInterval,
                    GoodsList = new List<int>()
                };
                RefreshGoodsList(mUserData.ShopDataMap[pair.Key], pair.Value);
            }
        }
        else
        {//存档中有该实体ID对应的商店数据,但是游戏数据中已经删除了该商店实体信息
            using (DictionaryPool<string, bool>.Block(out var existShop))
            {
                foreach (var pair in mUserData.ShopDataMap)
                {
                    existShop[pair.Key] = true;
                }

                foreach (var pair in mGameData.ShopInfoMap)
                {
                    var entityInfoID = pair.Key;
                    existShop.Remove(entityInfoID);
                    if (!mUserData.ShopDataMap.ContainsKey(entityInfoID))
                    {
                        var shopInfo = pair.Value;
                        //游戏配置里新增了商店数据,存档里没有该商店的数据
                        var data = new ShopData()
                        {
                            CurrentMoney = shopInfo.MaxMoney,
                            NextRefreshTime = (int)TimeModel.Instance.TotalQuarters + shopInfo.RefreshInterval,
                            GoodsList = new List<int>()
                        };
                        mUserData.ShopDataMap[entityInfoID] = data;
                        RefreshGoodsList(data, shopInfo);
                    }
                }

                //游戏配置里删除了商店数据,存档里还有该商店的数据
                foreach (var pair in existShop)
                {
                    foreach (var itemID in mUserData.ShopDataMap[pair.Key].GoodsList)
                    {
                        ItemModel.Instance.RemoveItem(itemID);
                    }
                    mUserData.ShopDataMap.Remove(pair.Key);
                }

                //检查下货物栏格子还在不在，比如优化到601了，原先的501的id不在了，删掉
                foreach (var pair in mUserData.ShopDataMap)
                {
                    var data = pair.Value;
                    for (int i = data.GoodsList.Count - 1; i >= 0; i--)
                    {
                        if (ItemModel.Instance.GetItemDataByID(data.GoodsList[i]) == null)
                        {
                            data.GoodsList.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }

    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }

    public ShopInfo GetShopInfo(string entityInfoID)
    {
        mGameData.ShopInfoMap.TryGetValue(entityInfoID, out var shopInfo);
        return shopInfo;
    }

    public ShopData GetShopData(string entityInfoID)
    {
        mUserData.ShopDataMap.TryGetValue(entityInfoID, out var shopData);
        return shopData;
    }

    private void OnQuarterChanged()
    {
        foreach (var pair in mUserData.ShopDataMap)
        {
            var shopData = pair.Value;
            if (TimeModel.Instance.TotalQuarters >= shopData.NextRefreshTime)
            {
                var shopInfo = mGameData.ShopInfoMap[pair.Key];
                shopData.NextRefreshTime = (int)TimeModel.Instance.TotalQuarters + shopInfo.RefreshInterval;
                shopData.CurrentMoney = shopInfo.MaxMoney;
                RefreshGoodsList(shopData, shopInfo);
            }
        }
    }

    private void RefreshGoodsList(ShopData shopData, ShopInfo shopInfo)
    {
        foreach (var item in shopData.GoodsList)
        {
            ItemModel.Instance.RemoveItem(item);
        }
        shopData.GoodsList.Clear();
        if (shopInfo.UseTemplate)
        {
            ShopTemplate shopTemplate = mGameData.ShopTemplateList[shopInfo.Type];
            if (shopTemplate.GoodsList != null)
            {
                using (ListPool<WritableKeyValuePair<string, int>>.Block(out var generateInfoList))
                {
                    foreach (var info in shopTemplate.GoodsList)
                    {
                        if (info.Season == -1 || info.Season == TimeModel.Instance.mUserData.Season)
                        {
                            var probability = UnityEngine.Random.value;
                            if (probability <= info.Probability)
                            {
                                var amount = UnityEngine.Random.Range(info.MinAmount, info.MaxAmount + 1);
                                generateInfoList.Add(new WritableKeyValuePair<string, int>(info.InfoID, amount));
                            }
                        }
                    }

                    //打乱顺序随机选前几个
                    for (int last = generateInfoList.Count - 1; last >= 0; --last)
                    {
                        int rand = UnityEngine.Random.Range(0, last + 1);
                        var cur = generateInfoList[last];
                        generateInfoList[last] = generateInfoList[rand];
                        generateInfoList[rand] = cur;
                    }

                    var generateItemList = ListPool<ItemData>.Get();
                    for (int i = 0; i < generateInfoList.Count && i < shopTemplate.MaxGoodCount; i++)
                    {
                        var itemInfo = ItemModel.Instance.GetItemInfoByID(generateInfoList[i].Key);
                        var amount = generateInfoList[i].Value;
                        if (itemInfo.MaxStack > 1)
                        {
                            ItemModel.Instance.GenerateItemDataFromInfo(itemInfo.ID, generateItemList, amount);
                            foreach (var itemData in generateItemList)
                            {
                                shopData.GoodsList.Add(itemData.ID);
                            }
                            generateItemList.Clear();
                        }
                        else
                        {
                            for (int j = 0; j < amount; j++)
                            {
                                var quality = 0;
                                if (itemInfo.Type == 2)
                                {
                                    quality = ItemModel.Instance.RandomQuality();
                                }
                                ItemModel.Instance.GenerateItemDataFromInfo(itemInfo.ID, generateItemList, 1, quality);
                                shopData.GoodsList.Add(generateItemList[0].ID);
                                generateItemList.Clear();
                            }
                        }
                    }
                    ListPool<ItemData>.Recycle(generateItemList);
                }
            }
        }

        if (shopInfo.GoodsList != null)
        {
            foreach (var info in shopInfo.GoodsList)
            {
                if (info.Season == -1 || info.Season == TimeModel.Instance.mUserData.Season)
                {
                    var probability = UnityEngine.Random.value;
                    if (probability <= info.Probability)
                    {
                        using (ListPool<ItemData>.Block(out var generateItemList))
                        {
                            var itemInfo = ItemModel.Instance.GetItemInfoByID(info.InfoID);
                            var amount = UnityEngine.Random.Range(info.MinAmount, info.MaxAmount + 1);
                            if (itemInfo.MaxStack > 1)
                            {
                                ItemModel.Instance.GenerateItemDataFromInfo(info.InfoID, generateItemList, amount);
                                foreach (var itemData in generateItemList)
                                {
                                    shopData.GoodsList.Add(itemData.ID);
                                }
                            }
                            else
                            {
                                for (int i = 0; i < amount; i++)
                                {
                                    var quality = 0;
                                    if (itemInfo.Type == 2)
                                    {
                                        quality = ItemModel.Instance.RandomQuality();
                                    }
                                    ItemModel.Instance.GenerateItemDataFromInfo(info.InfoID, generateItemList, 1, quality);
                                    shopData.GoodsList.Add(generateItemList[0].ID);
                                    generateItemList.Clear();
                                }
                            }
                        }
                    }
                }
            }
        }

        shopData.GoodsList.Sort(ItemModel.Instance.ItemSortByType);
    }
    public void SaveByEditor()
    {
        DataManager.Instance.Save(mName, mGameData, DataType.Game, -1);
    }
	
    public ShopInfo CreateShop(string entityInfoID)
    {
        if (!mGameData.ShopInfoMap.ContainsKey(entityInfoID))
        {
            var info = new ShopInfo()
            {
                GoodsList = new List<ShopItem>(),
                MaxMoney = 0,
                PurchasePlayerItem = false,
                RefreshInterval = 24 * 4,
            };
            mGameData.ShopInfoMap[entityInfoID] = info;
            var entityInfo = MapEntityModel.Instance.GetEntityInfo(entityInfoID);
            entityInfo.Attributes |= EntityAttributes.Trader;
            MapEntityModel.Instance.SaveEntityInfo(entityInfo);
            return info;
        }
        Debug.Log("ShopInfo已存在");
        return null;
    }

    public void Validate()
    {
        var dirty = false;
        foreach(var pair in mGameData.ShopInfoMap)
        {
            var info = pair.Value;
            if(info.GoodsList != null)
            {
                for(int i = info.GoodsList.Count-1; i >= 0; --i)
                {
                    if(ItemModel.Instance.GetItemInfoByID(info.GoodsList[i].InfoID) == null)
                    {
                        dirty = true;
                        Debug.Log("ShopModel-找不到ItemInfoID：" + info.GoodsList[i].InfoID + "，删除该商店物品。");
                        info.GoodsList.RemoveAt(i);
                    }
                }
                if (info.GoodsList.Count == 0)
                {
                    info.GoodsList = null;
                }
            }
        }

        foreach (var info in mGameData.ShopTemplateList)
        {
            if (info.GoodsList != null)
            {
                for (int i = info.GoodsList.Count - 1; i >= 0; --i)
                {
                    if (ItemModel.Instance.GetItemInfoByID(info.GoodsList[i].InfoID) == null)
                    {
                        dirty = true;
                        Debug.Log("ShopModel-找不到ItemInfoID：" + info.GoodsList[i].InfoID + "，删除该商店物品。");
                        info.GoodsList.RemoveAt(i);
                    }
                }
                if (info.GoodsList.Count == 0)
                {
                    info.GoodsList = null;
                }
            }
        }
        if (dirty)
        {
            SaveByEditor();
        }
    }
}
