/*
 * Runs the smithy building: per-building forge state lives in mUserData, keyed by building ID and
 * saved or loaded through dispatcher events, while mGameData holds the tuning tables. Init
 * registers the model with BuildingModel and subscribes to the save and load events. LoadGameData
 * then builds the material lookup sets and binds each OperationMap key to a non-public instance
 * method of the same name, so PerformOperation can dispatch by string. The operations check the
 * fire and the worker's stamina, spend stamina, change temperature and broadcast UI events; too
 * little stamina resets the session. FinishSmithing checks every part against 80% of the perfect
 * value, and OverSmithing grades the result, creates the weapon and resets the smithy.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class SmithyModel: ModelBase<SmithyModel>,IBuildingModel
{
    private ILogService mLogService;
    //运行时数据
    public SmithyUserData mUserData;
    //游戏数据
    public SmithyGameData mGameData;

    //作为Operation条件的材料集合，为了加快查询
    private HashSet<string> FirstMaterialIDSet;
    private HashSet<string> SecondMaterialIDSet;
    //Operation到函数的映射，为了解耦和避免重复查询
    private Dictionary<string, Action<SmithyData>> OperationHandlerMap;
    

    /// <summary>
    /// Handler for the SaveGame event; writes all smithy user data to the save slot given by index.
    /// </summary>
    private void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// Must run before the LoadGameData event fires, because that handler fills the map created
    /// here; the model is registered with BuildingModel under key 2.
    /// </summary>
    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Smithy";
        
        SingletonMonoBehaviour<BuildingModel>.Instance.AddModel(2,SingletonMonoBehaviour<SmithyModel>.Instance);
        EventDispatcher.AddListener<int>("SaveGame",Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        
        
        // LoadGameData fills this with Dictionary.Add, which throws on a key already present, so
        // game data is expected to be loaded once after each Init.
        OperationHandlerMap = new Dictionary<string, Action<SmithyData>>();
    }

    public void LoadGameData()
    {
        // Game data uses slot -1, the same slot SaveInfo writes to.
        mGameData = Singleton<DataManager>.Instance.Load<SmithyGameData>(mName, DataType.Game, -1);
        if (mGameData == null)
        {
            mLogService.LogError($"{mName}Model 游戏数据加载失败");
            // On failure the material sets stay null and the handler map stays empty, so the
            // material checks throw and PerformOperation finds nothing.
            return;
        }

        // Copying the tables into hash sets makes membership checks constant time; a repeated ID
        // in a table becomes a single entry.
        FirstMaterialIDSet = new HashSet<string>();
        SecondMaterialIDSet = new HashSet<string>();
        foreach (var infoID in mGameData.FirstMaterialTable)
        {
            FirstMaterialIDSet.Add(infoID);
        }
        foreach (var infoID in mGameData.SecondMaterialTable)
        {
            SecondMaterialIDSet.Add(infoID);
        }

        var holderType = typeof(SmithyModel);
        //锻造操作映射
        foreach (var pair in mGameData.OperationMap)
        {
            var operationName = pair.Key;
            // The method name must equal the operation key exactly; keys without a matching method
            // are skipped, and PerformOperation then ignores them.
            var method = holderType.GetMethod(operationName,BindingFlags.Instance|BindingFlags.NonPublic);
            if (method != null)
            {
                // The delegate is bound to the singleton instance, and CreateDelegate throws if
                // the method's signature does not fit Action<SmithyData>.
                Action<SmithyData> action = (Action<SmithyData>)Delegate.CreateDelegate(typeof(Action<SmithyData>),SingletonMonoBehaviour<SmithyModel>.Instance,method);
                OperationHandlerMap.Add(operationName, action);
            }
        }
    }

    public void LoadUserData(int index)
    {
        mUserData = Singleton<DataManager>.Instance.Load<SmithyUserData>(mName, DataType.User,index);
        if (mUserData == null)
        {
            // When there is no save, the map starts empty, and smithies appear only as AddBuilding
            // runs.
            mUserData=new SmithyUserData()
            {
                SmithyDataMap = new Dictionary<int, SmithyData>()
            };
        }
    }

    public bool IsFirstMaterial(string infoID)
    {
        return FirstMaterialIDSet.Contains(infoID);
    }

    public bool IsSecondMaterial(string infoID)
    {
        return SecondMaterialIDSet.Contains(infoID);
    }

    /// <summary>
    /// Returns null for a building with no smithy entry, since TryGetValue leaves data at its
    /// default.
    /// </summary>
    public SmithyData GetSmithyData(int buildingID)
    {
        SmithyData data;
        mUserData.SmithyDataMap.TryGetValue(buildingID, out data);
        return data;
    }
    
    //每个建筑默认只有一位弟子工作
    public bool ScheduleChr(int buildingID, int chrID)
    {
        // Returns true only when the character passes CanWork. A building with no smithy data
        // returns false without showing a prompt.
        bool ret = false;
        var smithyData = GetSmithyData(buildingID);
        if (smithyData != null)
        {
            //检查能否调度该弟子，判断依据：弟子的技能值
            int index = 4;
            var chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID);
            var skillData = chr.GetSkillData(SkillType.Smithing);
            //要有对应的工作技能
            if (chr.CanWork(index))
            {
                // Any worker already in the building is released before the new one is recorded
                // and scheduled, so ChrID and the character model stay in step and at most one
                // character holds the slot.
                if (smithyData.ChrID != -1)
                {
                    SingletonMonoBehaviour<CharacterModel>.Instance.UnScheduleChr(smithyData.ChrID);
                }
                smithyData.ChrID = chrID;
                SingletonMonoBehaviour<CharacterModel>.Instance.ScheduleChr(chrID,index,buildingID);
                ret = true;
                EventDispatcher.Broadcast("Building.UpdateBuildingItem",buildingID);
            }
            else
            {
                //显示弹窗
                var tips = Singleton<LocalizationManager>.Instance.Format(ConstText.NoMatchedSkill, chr.GetName());
                // On failure nothing changes: the current worker, if any, keeps the slot, and the
                // prompt names the rejected character.
                EventDispatcher.Broadcast<string,string,Action,bool>("Prompt.ShowPrompt",null,tips,null,false);
            }
        }

        return ret;
    }

    public void UnScheduleChr(int buildingID, int chrID)
    {
        // Releases whichever character ChrID records and sets it back to -1, the no-worker marker;
        // a building without smithy data throws here.
        var smithyData = GetSmithyData(buildingID);
        if (smithyData.ChrID != -1)
        {
            SingletonMonoBehaviour<CharacterModel>.Instance.UnScheduleChr(smithyData.ChrID);
            smithyData.ChrID = -1;
        }
    }

    void IBuildingModel.OnDiscipleQuitSchool(int buildingID, int chrID)
    {
        
    }

    void IBuildingModel.AddBuilding(int buildingID)
    {
        // Starts with no worker (-1) and three part slots; assigning by key overwrites any
        // existing entry for the same building ID.
        var data = new SmithyData()
        {
            ID = buildingID,
            ChrID = -1,
            PartValues = new float[3],
            FirstMaterialMap = new Dictionary<string, int>(),
            SecondMaterialMap = new Dictionary<string, int>(),
        };
        mUserData.SmithyDataMap[buildingID] = data;
    }

    void CostStamina(Character character, int baseValue)
    {
        // Scales the cost by the Smithing skill level and rounds up. Callers pass a negative base,
        // so stamina falls; for example, base -10 with ratio 0.75 gives -7.5, and CeilToInt yields
        // -7.
        int level = character.playerCharacterData.skillDatas[(int) SkillType.Smithing].Level;
        character.ChangeStatRawValue(CharacterPropertyType.Stamina,
            Mathf.CeilToInt(baseValue * mGameData.StaminaCostRatioTable[level]));
        //更新精力界面
        EventDispatcher.Broadcast("Smithy.UpdateStamina");
    }

    //-----------------------锻造操作处理-----------------------
    public void PerformOperation(string name, SmithyData smithyData)
    {
        Action<SmithyData> action;
        // A name with no bound handler does nothing.
        if (OperationHandlerMap.TryGetValue(name, out action))
        {
            action.Invoke(smithyData);
        }
    }

    void AddCoal(SmithyData smithyData)
    {
        // Needs at least one coal in the inventory, with the coal item ID taken from StopeModel's
        // game data; this operation does not check Fired or stamina.
        if (SingletonMonoBehaviour<ItemModel>.Instance.GetInventoryItemAmount(
                SingletonMonoBehaviour<StopeModel>.Instance.mGameData.CoalInfoID) > 0)
        {
            SingletonMonoBehaviour<ItemModel>.Instance.ConsumeInventoryItemByInfoID(
                SingletonMonoBehaviour<StopeModel>.Instance.mGameData.CoalInfoID, 1);
            // Base temperature accumulates per coal and the cap is recomputed from it, with the
            // cast truncating. For example, CoalTemperature 100 and ratio 1.5 give base 100 and
            // max 150 after one coal, then base 200 and max 300 after a second.
            smithyData.BaseTemperature += mGameData.CoalTemperature;
            smithyData.MaxTemperature = (int)(smithyData.BaseTemperature * mGameData.MaxTemperatureRatio);
            using (Zstring.Block())
            {
                var chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(smithyData.ChrID);
                var text =
                    (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyAddCoal),
                        (Zstring)chr.GetName());
                EventDispatcher.Broadcast("Smithy.DisplayMessage","",text);
            }
            //更新煤炭数量
            EventDispatcher.Broadcast("Smithy.UpdateCoalInventory");
            //更新温度显示
            EventDispatcher.Broadcast("Smithy.UpdateTemperature");
        }
        else
        {
            //显示提示
            var str = Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyCoalUseUp);
            EventDispatcher.Broadcast("Smithy.DisplayMessage", "#ffff00", str);
        }
    }
    
    void Blast(SmithyData smithyData)
    {
        // Until Fired is set, this only shows a message and changes nothing.
        if (!smithyData.Fired)
        {
            var str = Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyNotFired);
            EventDispatcher.Broadcast("Smithy.DisplayMessage", "#ffff00",str);
            return;
        }
        var chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(smithyData.ChrID);
        // Stamina must exceed the cost, not just equal it; otherwise the whole session is reset
        // through RestartSmithy.
        if (chr.GetCurrentValue(CharacterPropertyType.Stamina) <= mGameData.OperationMap["Blast"].StaminaCost)
        {
            using (Zstring.Block())
            {
                var str = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyLackStamina), (Zstring)chr.GetName());
                EventDispatcher.Broadcast("Smithy.DisplayMessage","#ff0000", str);
            }
            RestartSmithy(smithyData);
            return;
        }
        // Stamina is spent before the temperature check, so a blast at the cap still costs
        // stamina.
        CostStamina(chr, -mGameData.OperationMap["Blast"].StaminaCost);
        if (smithyData.CurrentTemperature >= smithyData.MaxTemperature)
        {
            using (Zstring.Block())
            {
                var str = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyBlastFailed), (Zstring)chr.GetName());
                EventDispatcher.Broadcast("Smithy.DisplayMessage","#ffff00",str);
            }
            return;
        }
        // Adds 20 and clamps at MaxTemperature. For example, current 140 with max 150 becomes 160,
        // then is clamped to 150.
        smithyData.CurrentTemperature+=20;
        if (smithyData.CurrentTemperature > smithyData.MaxTemperature)
        {
            smithyData.CurrentTemperature = smithyData.MaxTemperature;
        }
        EventDispatcher.Broadcast("Smithy.UpdateTemperature");
        using (Zstring.Block())
        {
            var str = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyBlast), (Zstring)chr.GetName());
            EventDispatcher.Broadcast("Smithy.DisplayMessage", "#ff0000",str);
        }
    }
    
    void Cooldown(SmithyData smithyData)
    {
        if (!smithyData.Fired)
        {
            var str = Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyNotFired);
            EventDispatcher.Broadcast("Smithy.DisplayMessage", "#ffff00",str);
            return;
        }
        var chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(smithyData.ChrID);
        if (chr.GetCurrentValue(CharacterPropertyType.Stamina) <= mGameData.OperationMap["Cooldown"].StaminaCost)
        {
            using (Zstring.Block())
            {
                var str = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyLackStamina), (Zstring)chr.GetName());
                EventDispatcher.Broadcast("Smithy.DisplayMessage","#ff0000", str);
            }
            RestartSmithy(smithyData);
            return;
        }
        // Requires at least 21, so taking off 20 leaves the temperature at 1 or more, the same
        // floor Forge enforces.
        if (smithyData.CurrentTemperature < 21)
        {
            //显示提示
            using (Zstring.Block())
            {
                var str = Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyNotAllowCooldown);
                EventDispatcher.Broadcast("Smithy.DisplayMessage", "#ffff00",str);
            }
            return;
        }
        smithyData.CurrentTemperature-=20;
        // Here stamina is spent only after the temperature check passes.
        CostStamina(chr, -mGameData.OperationMap["Cooldown"].StaminaCost);
        EventDispatcher.Broadcast("Smithy.UpdateTemperature");
        using (Zstring.Block())
        {
            var str = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyCooldown), (Zstring)chr.GetName());
            EventDispatcher.Broadcast("Smithy.DisplayMessage", "",str);
        }
    }

    void ForgeTop(SmithyData smithyData)
    {
        // Parts 0, 1 and 2 are top, middle and bottom; each reads its own cost from OperationMap,
        // and the indexer throws if that key is absent.
        Forge(smithyData, 0, mGameData.OperationMap["ForgeTop"].StaminaCost);
    }
    void ForgeMiddle(SmithyData smithyData)
    {
        Forge(smithyData, 1, mGameData.OperationMap["ForgeMiddle"].StaminaCost);
    }
    void ForgeBottom(SmithyData smithyData)
    {
        Forge(smithyData, 2, mGameData.OperationMap["ForgeBottom"].StaminaCost);
    }

    void Forge(SmithyData smithyData, int index,int staminaCost)
    {
        if (!smithyData.Fired)
        {
            var str = Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyNotFired);
            EventDispatcher.Broadcast("Smithy.DisplayMessage", "#ffff00",str);
            return;
        }
        var chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(smithyData.ChrID);
        if (chr.GetCurrentValue(CharacterPropertyType.Stamina) <= staminaCost)
        {
            using (Zstring.Block())
            {
                var str = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyLackStamina), (Zstring)chr.GetName());
                EventDispatcher.Broadcast("Smithy.DisplayMessage","#ff0000", str);
            }
            RestartSmithy(smithyData);
            return;
        }
        using (Zstring.Block())
        {
            var str = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyForge), (Zstring)chr.GetName());
            EventDispatcher.Broadcast("Smithy.DisplayMessage", "",str);
        }
        CostStamina(chr, -staminaCost);
        // Each strike cools by 5, with a floor of 1, before the strike value is computed.
        smithyData.CurrentTemperature-=5;
        if (smithyData.CurrentTemperature < 1)
        {
            smithyData.CurrentTemperature = 1;
        }
        EventDispatcher.Broadcast("Smithy.UpdateTemperature");
        // Hotter metal gives a larger strike. At temperature 51: ceil(2 + 50 * 0.2) = 12, plus a
        // random 0 to 3 (the int upper bound is exclusive), so 12 to 15.
        int value = Mathf.CeilToInt(2 + (smithyData.CurrentTemperature - 1) * 0.2f) + UnityEngine.Random.Range(0, 4);
        // PartValues is not written here; the amount goes out only through the Smithy.UpdatePart
        // event.
        EventDispatcher.Broadcast("Smithy.UpdatePart",index,value);
    }

    void RandomForge(SmithyData smithyData)
    {
        if (!smithyData.Fired)
        {
            var str = Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyNotFired);
            EventDispatcher.Broadcast("Smithy.DisplayMessage", "#ffff00",str);
            return;
        }
        var chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(smithyData.ChrID);
        if (chr.GetCurrentValue(CharacterPropertyType.Stamina) <= mGameData.OperationMap["RandomForge"].StaminaCost)
        {
            using (Zstring.Block())
            {
                var str = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyLackStamina), (Zstring)chr.GetName());
                EventDispatcher.Broadcast("Smithy.DisplayMessage","#ff0000", str);
            }
            RestartSmithy(smithyData);
            return;
        }
        using (Zstring.Block())
        {
            var str = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyRandomForge), (Zstring)chr.GetName());
            EventDispatcher.Broadcast("Smithy.DisplayMessage", "#00ffff",str);
        }
        CostStamina(chr, -mGameData.OperationMap["RandomForge"].StaminaCost);
        // Hits two consecutive parts, starting at a random index and wrapping. For example, a
        // start of 2 hits part 2 and then part 0.
        int index = UnityEngine.Random.Range(0, 3);
        for (int i = 0; i < 2; i++)
        {
            // Uses the temperature from before this operation's cooling and rolls separately for
            // each part. At 51: ceil(2 + 50 * 0.6) = 32, plus 0 to 11, so 32 to 43.
            int value = Mathf.CeilToInt(2 + (smithyData.CurrentTemperature - 1) * 0.6f) + UnityEngine.Random.Range(0, 12);
            EventDispatcher.Broadcast("Smithy.UpdatePart",index,value);
            index++;
            if (index == 3)
            {
                index = 0;
            }
        }
        smithyData.CurrentTemperature-=5;
        if (smithyData.CurrentTemperature < 1)
        {
            smithyData.CurrentTemperature = 1;
        }
        EventDispatcher.Broadcast("Smithy.UpdateTemperature");
    }

    public void RestartSmithy(SmithyData smithyData)
    {
        // Clears the session but keeps the building ID, worker and EquipType, then tells the UI to
        // reset.
        smithyData.Reset();
        EventDispatcher.Broadcast("Smithy.Reset");
    }

    public void FinishSmithing(SmithyData smithyData)
    {
        var chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(smithyData.ChrID);
        var equipTypeInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetEquipmentTypeInfo(smithyData.EquipType);
        var weaponTypeName = Singleton<LocalizationManager>.Instance.GetText(equipTypeInfo.nameID);
        bool success = true;
        // Every part must reach 80% of the perfect value, truncated to an int. For example,
        // PerfectForgeValue 100 gives 80, so a part at 79.9 fails.
        int target = (int)(smithyData.PerfectForgeValue * 0.8f);
        foreach (var value in smithyData.PartValues)
        {
            //只要有一个没达到标准就是锻造失败
            if (value < target)
            {
                success = false;
                break;
            }
        }
        if (!success)
        {
            using (Zstring.Block())
            {
                var str = (string)Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyFailed), (Zstring)chr.GetName(), (Zstring)weaponTypeName);
                EventDispatcher.Broadcast("Smithy.DisplayMessage", "",str);
                // A failed attempt still grants some Smithing experience before the session
                // resets.
                chr.UpdateSkillExp(SkillType.Smithing, 1, 0.1f, 0);
            }
            RestartSmithy(smithyData);
        }
        else
        {
            EventDispatcher.Broadcast("Smithy.DisplayMessage", "#00ffff",Singleton<LocalizationManager>.Instance.Format(ConstText.SmithyFinish,chr.GetName(),weaponTypeName));
            // On success the state is not reset, so OverSmithing can later read the part values
            // and materials.
            EventDispatcher.Broadcast("Smithy.ShowEditRoot");
        }
    }

    public void OverSmithing(SmithyData smithyData,Character character,string weaponName,string weaponDesc)
    {
        //检查锻造质量
        //最高为紫品，通过品质区间的公式算出来
        int qualityLevel = 3;
        // maxP is the worst part's deviation from perfect in whole percent. With perfect 100 and
        // parts 90, 105 and 120, the deviations are 10, 5 and 20, so maxP is 20.
        int maxP = int.MinValue;
        for (int i = 0; i < 3; i++)
        {
            int p = (int) Mathf.Abs(smithyData.PartValues[i] * 100f / smithyData.PerfectForgeValue - 100);
            if (maxP < p)
            {
                maxP = p;
            }
        }

        // Starting from 3, each threshold that maxP exceeds lowers the level by one, and the loop
        // stops at the first threshold it fits within. With thresholds 5, 15, 30 and maxP 20, it
        // exceeds 5 and 15, giving level 1.
        foreach (var treshold in mGameData.QualityInterval)
        {
            if (maxP <= treshold)
            {
                break;
            }

            qualityLevel--;
        }

        // The quality info, and so the durability factor, is read before the random bonus; the
        // bonus changes only the level used for item generation and experience.
        ItemQualityInfo qualityInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetQualityInfo(qualityLevel);
        var skillData = character.GetSkillData(SkillType.Smithing);
        // ExtraQualityChance needs an entry for every reachable Smithing level.
        if (UnityEngine.Random.value <= mGameData.ExtraQualityChance[skillData.Level])
        {
            qualityLevel++;
        }
        // temp is disposed at the end of the method, ending the pooled list's block; itemList[0]
        // is the single generated item.
        using var temp = ListPool<ItemData>.Block(out var itemList);
        // EquipType 2 maps to entry 0 of ProductTable, matching GetProductInfoID.
        SingletonMonoBehaviour<ItemModel>.Instance.GenerateItemDataFromInfo(mGameData.ProductTable[smithyData.EquipType - 2],
            itemList,1,qualityLevel);
        var weapon = itemList[0];
        weapon.SelfMadeData = new SelfMadeData()
        {
            Type = SelfMadeType.Equipment,
            CustomName = weaponName,
            CustomDesc = weaponDesc,
            OreInfoList = new List<string>(),
        };
        weapon.SetProperty("Weight",smithyData.Weight);
        weapon.SetProperty("Hardness",smithyData.Hardness);
        weapon.SetProperty("Tenacity",smithyData.Tenacity);
        int maxDurability = SingletonMonoBehaviour<ItemModel>.Instance.CalcMaxDurability(smithyData.Tenacity, qualityInfo.GetEffectFactor(QualityEffect.WeaponDurability));
        weapon.SetProperty("MaxDurability",maxDurability);
        weapon.SetProperty("Durability",maxDurability);
        //添加材料
        int value = 0;
        // Each secondary material is listed once per unit, so a count of 3 adds its ID three
        // times, and its item value is added for each unit.
        foreach (var pair in smithyData.SecondMaterialMap)
        {
            for (int i = 0; i < pair.Value; i++)
            {
                weapon.SelfMadeData.OreInfoList.Add(pair.Key);
                var info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(pair.Key);
                value += info.GetProperty(ItemProperty.Value);
            }
        }

        //将带有属性的矿石放到列表的前面，便于弟子攻击时赋予属性
        weapon.SelfMadeData.OreInfoList.Sort((string infoID1, string infoID2) =>
        {
            // Ores whose info has an AttackEffectList come first, since comparing hasEffect2 with
            // hasEffect1 puts true before false; List.Sort is not stable, so the order within each
            // group may change.
            var info1 = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(infoID1);
            var info2 = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(infoID2);
            bool hasEffect1 = info1.AttackEffectList != null;
            bool hasEffect2 = info2.AttackEffectList != null;
            return hasEffect2.CompareTo(hasEffect1);
        });
        
        // Primary materials add their value times their count but are not added to OreInfoList.
        foreach (var pair in smithyData.FirstMaterialMap)
        {
            var info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(pair.Key);
            value += info.GetProperty(ItemProperty.Value) * pair.Value;
        }
        weapon.SetProperty("Value",value);
        SingletonMonoBehaviour<ItemModel>.Instance.AddInventoryItem(weapon, 1);
        using (Zstring.Block())
        {
            var tips = Zstring.Format(Singleton<LocalizationManager>.Instance.GetText(ConstText.SmithyOver),(Zstring)character.GetName(),(Zstring)weapon.ID,(Zstring)weapon.GetName());
            EventDispatcher.Broadcast("Smithy.DisplayHyperLinkMessage","#00ffff",tips.ToString());
            // The last argument is qualityLevel times 100, for example 300 at level 3, and the
            // session is reset only after the weapon has been added.
            character.UpdateSkillExp(SkillType.Smithing,1,1,qualityLevel * 100);
            RestartSmithy(smithyData);
        }
    }

    public string GetProductInfoID(SmithyData smithyData)
    {
        // Same EquipType-minus-2 mapping used when OverSmithing creates the weapon.
        return mGameData.ProductTable[smithyData.EquipType - 2];
    }

    public void OnBuildingDestroyed(int buildingID)
    {
        
    }

    public string GetDispatchName(int buildingID, int chrID)
    {
        // The name comes from the character's dispatch type in SchoolModel's work data.
        var workData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chrID);
        return SingletonMonoBehaviour<CharacterModel>.Instance.GetDispatchNameByType((int)workData.Dispatch);
    }

    public bool IsWorking(int buildingID)
    {
        return false;
    }

    //---  编辑器接口
    public void SaveInfo()
    {
        // Writes the in-memory game data back to slot -1, the slot LoadGameData reads.
        Singleton<DataManager>.Instance.Save(mName,mGameData,DataType.Game,-1);
    }

    int IBuildingModel.GetChrCount(int buildingID)
    {
        // A smithy holds at most one worker, so the count is 1 or 0; a building with no smithy
        // data throws here.
        if (GetSmithyData(buildingID).ChrID != -1)
        {
            return 1;
        }

        return 0;
    }
}
