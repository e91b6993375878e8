/*
 * Keeps recipe definitions as game data and each save slot's collected recipes as user data. Init
 * hooks the model to dispatcher events, so loading, saving and research completion drive it.
 * Collected recipe IDs are grouped by recipe type. Queries return null or false when a key is
 * absent. Editing helpers import, export, add, delete and revert recipes, and SaveInfo writes game
 * data back.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class RecipeModel : ModelBase<RecipeModel>
{
    #region 内部类

    /// <summary>
    /// One imported spreadsheet row; Type holds a RecipeType name as text, which ImportRecipes
    /// parses into an int.
    /// </summary>
    public class RecipeExcelInfo
    {
        public int ID;
        public string Type;
        public Dictionary<string, int> Materials;
        public string ItemInfoID;
        public int RequiredSkillLevel;
        public int WorkToMake;
        public int Amount;
    }

    #endregion

    #region 私有属性

    private ILogService mLogService;
    /// <summary>
    /// Slot index from the last LoadUserData call; it stays -1 until one arrives.
    /// </summary>
    private int mArchieveIndex = -1;

    #endregion

    #region 公共属性

    /// <summary>
    /// 配方用户数据
    /// </summary>
    public RecipeUserData mUserData;

    /// <summary>
    /// 配方游戏数据
    /// </summary>
    public RecipeGameData mGameData;

    #endregion

    #region 方法

    /// <summary>
    /// Must run before any event fires: it sets mName, which every load and save uses as the data
    /// key, and subscribes to the save, load and research-finished broadcasts.
    /// </summary>
    public void Init(ILogService logService)
    {
        Init();
        mLogService = logService;
        mName = "Recipe";
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<string>("Tech.OnResearchFinish", OnResearchFinish);
    }

    /// <summary>
    /// 加载配方游戏数据
    /// </summary>
    public void LoadGameData()
    {
        mGameData = DataManager.Instance.Load<RecipeGameData>(mName, DataType.Game, -1);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }

        // Game data is written back straight after loading, even when the load returned null and
        // an error was logged.
        SaveInfo();
    }

    /// <summary>
    /// 加载配方用户数据
    /// </summary>
    public void LoadUserData(int index)
    {
        mArchieveIndex = index;
        mUserData = DataManager.Instance.Load<RecipeUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            // A missing save yields an empty collection, so later lookups on CollectedRecipeMap
            // need no null check.
            mUserData = new RecipeUserData
            {
                CollectedRecipeMap = new Dictionary<int, List<int>>()
            };
        }
    }

    /// <summary>
    /// 保存配方用户数据
    /// </summary>
    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// 保存配方游戏数据
    /// </summary>
    public void SaveInfo()
    {
        DataManager.Instance.Save(mName, mGameData, DataType.Game, -1);
    }

    /// <summary>
    /// 根据ID获取配方信息
    /// </summary>
    /// <param name="recipeID"></param>
    /// <returns></returns>
    public RecipeInfo GetRecipeInfoByID(int recipeID)
    {
        RecipeInfo recipInfo;
        // TryGetValue leaves recipInfo null for an unknown ID, so callers get null rather than an
        // exception.
        mGameData.RecipeInfoMap.TryGetValue(recipeID, out recipInfo);
        return recipInfo;
    }

    public List<int> GetCollectedRecipeList(int type)
    {
        List<int> mCollectRecipeList;
        // Returns null, not an empty list, for a type with no collected recipes.
        mUserData.CollectedRecipeMap.TryGetValue(type, out mCollectRecipeList);
        return mCollectRecipeList;
    }

    /// <summary>
    /// 科技研究完成回调
    /// </summary>
    /// <param name="infoID"></param>
    private void OnResearchFinish(string infoID)
    {
        List<int> recipeIDList;
        // Research IDs absent from TechUnlockMap unlock nothing; otherwise each listed recipe
        // joins its type's collected list, skipping ones already there, so the same research
        // firing twice adds no duplicates.
        if (mGameData.TechUnlockMap.TryGetValue(infoID, out recipeIDList))
        {
            for (int i = 0; i < recipeIDList.Count; ++i)
            {
                RecipeInfo recipeInfo = GetRecipeInfoByID(recipeIDList[i]);

                List<int> mCollectRecipeList;
                if (mUserData.CollectedRecipeMap.TryGetValue(recipeInfo.RecipeType, out mCollectRecipeList))
                {
                    if (!mCollectRecipeList.Contains(recipeInfo.ID))
                    {
                        mCollectRecipeList.Add(recipeInfo.ID);
                    }
                }
                else
                {
                    mCollectRecipeList = new List<int> { recipeInfo.ID };
                    mUserData.CollectedRecipeMap[recipeInfo.RecipeType] = mCollectRecipeList;
                }
            }
        }
    }

    /// <summary>
    /// 配方是否收集过
    /// </summary>
    /// <param name="recipeID"></param>
    /// <returns></returns>
    public bool HasCollected(int recipeID)
    {
        RecipeInfo recipeInfo = GetRecipeInfoByID(recipeID);
        List<int> recipeList;
        // Unknown recipe IDs report false, because the null check runs before the map lookup.
        if (recipeInfo != null && mUserData.CollectedRecipeMap.TryGetValue(recipeInfo.RecipeType, out recipeList)
            && recipeList.Contains(recipeID))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 收集配方
    /// </summary>
    /// <param name="recipeID"></param>
    /// <returns></returns>
    public bool Collect(int recipeID)
    {
        RecipeInfo recipeInfo = GetRecipeInfoByID(recipeID);
        List<int> mCollectRecipeList;
        if (mUserData.CollectedRecipeMap.TryGetValue(recipeInfo.RecipeType, out mCollectRecipeList))
        {
            // A repeat collection posts a localized system record and returns false with the list
            // unchanged; a new one is appended or starts its type's list, returning true.
            if (mCollectRecipeList.Contains(recipeID))
            {
                string text = LocalizationManager.Instance.GetText(ConstText.CollectedRecipeExists);
                RecordModel.Instance.AddRecord(RecordType.System, text);
                return false;
            }

            mCollectRecipeList.Add(recipeInfo.ID);
        }
        else
        {
            mCollectRecipeList = new List<int> { recipeInfo.ID };
            mUserData.CollectedRecipeMap[recipeInfo.RecipeType] = mCollectRecipeList;
        }

        return true;
    }

    /// <summary>
    /// 获得配方子类型信息
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public RecipeTypeInfo GetRecipeTypeInfo(int type)
    {
        RecipeTypeInfo typeInfo;
        mGameData.TypeInfoMap.TryGetValue(type, out typeInfo);
        return typeInfo;
    }

    /// <summary>
    /// 建筑是否已有装饰物
    /// </summary>
    /// <param name="buildingID"></param>
    /// <param name="recipeID"></param>
    /// <returns></returns>
    public bool BuildingHasDecoration(int buildingID, int recipeID)
    {
        RecipeInfo recipeInfo = GetRecipeInfoByID(recipeID);

        // Starts true, so a recipe with no RelyDecorations counts as satisfied; the first
        // decoration the building lacks makes it false and ends the loop.
        var haveDecoration = true;
        if (recipeInfo.RelyDecorations != null)
        {

            for (int i = 0; i < recipeInfo.RelyDecorations.Count; i++)
            {
                string itemName = recipeInfo.RelyDecorations[i];
                bool ret = SingletonMonoBehaviour<BuildingModel>.Instance.HasDecoration(buildingID, itemName);
                if (!ret)
                {
                    haveDecoration = false;
                    break;
                }
            }
        }

        return haveDecoration;
    }

    /// <summary>
    /// 导出工作台配方
    /// </summary>
    public void ExportRecipes()
    {
        // Writes one line per recipe: ID, type name, skill level, item ID, amount, work, then
        // material:count pairs joined by |. For example ID 3, WorkBench, level 2, item x, amount
        // 1, work 10, materials a:2 and b:1 give 3,WorkBench,2,x,1,10,a:2|b:1.
        StringBuilder stringBuilder = Custom.Util.GetStringBuilder();
        foreach (var recipeInfo in mGameData.RecipeInfoMap)
        {
            RecipeInfo recipe = recipeInfo.Value;
            stringBuilder
                .Append(recipe.ID).Append(",")
                .Append(((RecipeType)recipe.RecipeType).ToString()).Append(",")
                .Append(recipe.RequiredSkillLevel).Append(",")
                .Append(recipe.ItemInfoID).Append(",")
                .Append(recipe.Amount).Append(",")
                .Append(recipe.WorkToMake).Append(",");

            foreach (var material in recipe.Materials)
            {
                stringBuilder.Append(material.Key).Append(":").Append(material.Value).Append("|");
            }
            // Drops the final |; when a recipe has no materials, the character removed is the
            // comma after the work value.
            stringBuilder.Remove(stringBuilder.Length - 1, 1);
            stringBuilder.Append("\n");
        }

        // Output goes to Custom/Recipe.txt one level above Application.dataPath.
        FileUtil.WriteFileText(Application.dataPath + "/../Custom/Recipe.txt", stringBuilder.ToString(), false);

        Custom.Util.RecycleStringBuiler(stringBuilder);
    }

    /// <summary>
    /// 导入Excel配方
    /// </summary>
    public void ImportRecipes()
    {
        List<RecipeExcelInfo> infoList = DataManager.Instance.Load<List<RecipeExcelInfo>>("ExcelData/配方", DataType.Game, -1);
        // The map is cleared before rebuilding, so recipes absent from the imported list are
        // dropped; NextID is left untouched.
        mGameData.RecipeInfoMap.Clear();

        foreach (RecipeExcelInfo info in infoList)
        {
            RecipeInfo recipeInfo = new RecipeInfo();
            recipeInfo.ID = info.ID;
            mGameData.RecipeInfoMap[info.ID] = recipeInfo;

            RecipeType type;
            // If the text doesn't parse, TryParse sets type to the enum's zero value, which is
            // then stored.
            System.Enum.TryParse(info.Type, out type);
            recipeInfo.RecipeType = (int)type;

            recipeInfo.Materials = info.Materials;
            recipeInfo.ItemInfoID = info.ItemInfoID;
            recipeInfo.RequiredSkillLevel = info.RequiredSkillLevel;
            recipeInfo.WorkToMake = info.WorkToMake;
            recipeInfo.Amount = info.Amount;

            // 给物品信息设置配方属性
            if (type == RecipeType.WorkBench)
            {
                // WorkBench recipes tag the item whose ID is cookbook- plus ItemInfoID with
                // ContainRecipe; missing items are skipped.
                ItemInfo itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID("cookbook-" + info.ItemInfoID);
                if (itemInfo != null)
                {
                    itemInfo.SetProperty("ContainRecipe", info.ID);
                }
            }
            else if (type == RecipeType.Dispensary)
            {
                // Dispensary recipes use the recipe- prefix instead; other types tag no item.
                ItemInfo itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID("recipe-" + info.ItemInfoID);
                if (itemInfo != null)
                {
                    itemInfo.SetProperty("ContainRecipe", info.ID);
                }
            }
        }

        SaveInfo();
    }

    public RecipeInfo AddRecipe()
    {
        // IDs come from NextID, read and then incremented; Dictionary.Add throws if that ID is
        // already in the map.
        RecipeInfo info = new RecipeInfo
        {
            ID = mGameData.NextID++,
            Materials = new Dictionary<string, int>(),
            ItemInfoID = string.Empty,
            Amount = 1,
            RequiredSkillLevel = 0,
            WorkToMake = 0,
        };

        mGameData.RecipeInfoMap.Add(info.ID, info);

        return info;
    }

    public void DeleteRecipe(int recipeID)
    {
        // Removing an absent ID does nothing.
        mGameData.RecipeInfoMap.Remove(recipeID);
    }

    public void Revert()
    {
        // Reloads stored game data, discarding unsaved edits; unlike LoadGameData, it neither logs
        // a null result nor saves.
        mGameData = DataManager.Instance.Load<RecipeGameData>(mName, DataType.Game, -1);
    }

    #endregion
}
