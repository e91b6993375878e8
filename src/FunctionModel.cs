using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The configuration of the scripted functions and their argument kinds, the pool of return data,
/// and the functions themselves: a private method named after a CustomFunctionType runs that
/// function. Context functions without a method read the context slot of the same name.
/// </summary>
public class FunctionModel : ModelBase<FunctionModel>
{
    private ILogService mLogService;
    public FunctionGameData mGameData;
    public FunctionArgGameData mArgGameData;
    private readonly Stack<FunctionReturnData> mReturnDataPool = new Stack<FunctionReturnData>();
    private Dictionary<string, Func<CustomFunction, Context, FunctionReturnData>> mFuncMap;

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Function";
        mFuncMap = new Dictionary<string, Func<CustomFunction, Context, FunctionReturnData>>();
        foreach (var method in typeof(FunctionModel).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            var parameters = method.GetParameters();
            if (method.ReturnType == typeof(FunctionReturnData) && parameters.Length == 2 &&
                parameters[0].ParameterType == typeof(CustomFunction) && parameters[1].ParameterType == typeof(Context))
            {
                mFuncMap[method.Name] = (Func<CustomFunction, Context, FunctionReturnData>)Delegate.CreateDelegate(
                    typeof(Func<CustomFunction, Context, FunctionReturnData>), this, method);
            }
        }
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
    }

    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<FunctionGameData>(mName, DataType.Game);
        mArgGameData = Singleton<DataManager>.Instance.Load<FunctionArgGameData>("FunctionArg", DataType.Game);
        if (mGameData == null || mArgGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    public FunctionConfig GetFunctionConfig(string funcType)
    {
        FunctionConfig config = null;
        if (funcType != null)
        {
            mGameData.FunctionConfigMap.TryGetValue(funcType, out config);
        }
        return config;
    }

    /// <summary>
    /// An unconfigured kind reads as an Int argument.
    /// </summary>
    public FunctionArgTypeConfig GetFunctionArgConfig(string argType)
    {
        if (argType == null || !mArgGameData.FunctionArgTypeConfigMap.TryGetValue(argType, out var config))
        {
            config = new FunctionArgTypeConfig { ValueType = (int)FunctionValueType.Int };
        }
        return config;
    }

    /// <summary>
    /// Names of the functions that return the given kind, e.g. "TriggerEvent" for the events.
    /// </summary>
    public List<string> GetFuncListByReturnType(string returnType)
    {
        var list = new List<string>();
        foreach (var pair in mGameData.FunctionConfigMap)
        {
            if (pair.Value.ReturnType == returnType)
            {
                list.Add(pair.Key);
            }
        }
        return list;
    }

    /// <summary>
    /// A new argument of the kind holding its empty value.
    /// </summary>
    public FunctionArg CreateArg(string argType, int paramIndex)
    {
        var arg = new FunctionArg { ArgType = argType, ParamIndex = paramIndex };
        arg.ValueType = GetFunctionArgConfig(argType).ValueType;
        switch ((FunctionValueType)arg.ValueType)
        {
            case FunctionValueType.Int:
                arg.Value = 0;
                break;
            case FunctionValueType.Float:
                arg.Value = 0f;
                break;
            case FunctionValueType.String:
                arg.Value = string.Empty;
                break;
            case FunctionValueType.Bool:
                arg.Value = false;
                break;
        }
        return arg;
    }

    public FunctionReturnData GetReturnData()
    {
        return mReturnDataPool.Count > 0 ? mReturnDataPool.Pop() : new FunctionReturnData();
    }

    public void RecycleReturnData(FunctionReturnData data)
    {
        if (data != null)
        {
            data.Reset();
            mReturnDataPool.Push(data);
        }
    }

    /// <summary>
    /// a compared with b by a CompareType, e.g. Less is a &lt; b.
    /// </summary>
    public bool Compare(float a, float b, int compareType)
    {
        switch ((CompareType)compareType)
        {
            case CompareType.Less:
                return a < b;
            case CompareType.LessEqual:
                return a <= b;
            case CompareType.Larger:
                return a > b;
            case CompareType.LargerEqual:
                return a >= b;
            case CompareType.Equal:
                return a == b;
            default:
                return a != b;
        }
    }

    public FunctionReturnData Execute(CustomFunction function, Context context)
    {
        if (mFuncMap.TryGetValue(function.FuncType, out var func))
        {
            return func(function, context);
        }
        FunctionReturnData data = GetReturnData();
        if (context != null && Enum.TryParse(function.FuncType, out ContextArgType argType))
        {
            FunctionConfig config = GetFunctionConfig(function.FuncType);
            if (config != null && GetFunctionArgConfig(config.ReturnType).ValueType == (int)FunctionValueType.Int)
                data.IntValue = context.GetIntArg(argType);
            else
                data.ObjectValue = context.GetObjectArg<object>(argType);
        }
        else
        {
            mLogService.LogWarning("函数未实现: " + function.FuncType);
        }
        return data;
    }

    #region 参数读取
    private int Int(CustomFunction function, int index, Context context)
    {
        var data = function.GetArg(index).GetValue(context);
        int value = data.ReturnType == FunctionReturnType.Float ? (int)data.FloatValue : data.IntValue;
        RecycleReturnData(data);
        return value;
    }

    private float Float(CustomFunction function, int index, Context context)
    {
        var data = function.GetArg(index).GetValue(context);
        float value = data.ReturnType == FunctionReturnType.Int ? data.IntValue : data.FloatValue;
        RecycleReturnData(data);
        return value;
    }

    private bool Bool(CustomFunction function, int index, Context context)
    {
        var data = function.GetArg(index).GetValue(context);
        bool value = data.BoolValue;
        RecycleReturnData(data);
        return value;
    }

    private object Object(CustomFunction function, int index, Context context)
    {
        var data = function.GetArg(index).GetValue(context);
        object value = data.ReturnType == FunctionReturnType.Int ? data.IntValue : data.ObjectValue;
        RecycleReturnData(data);
        return value;
    }

    private FunctionReturnData ReturnInt(int value)
    {
        var data = GetReturnData();
        data.IntValue = value;
        return data;
    }

    private FunctionReturnData ReturnFloat(float value)
    {
        var data = GetReturnData();
        data.FloatValue = value;
        return data;
    }

    private FunctionReturnData ReturnBool(bool value)
    {
        var data = GetReturnData();
        data.BoolValue = value;
        return data;
    }

    private FunctionReturnData ReturnObject(object value)
    {
        var data = GetReturnData();
        data.ObjectValue = value;
        return data;
    }

    private static int Calculate(int a, int op, int b)
    {
        switch ((ArithmeticOperator)op)
        {
            case ArithmeticOperator.Minus:
                return a - b;
            case ArithmeticOperator.Times:
                return a * b;
            case ArithmeticOperator.Division:
                return b == 0 ? 0 : a / b;
            default:
                return a + b;
        }
    }

    private static float Calculate(float a, int op, float b)
    {
        switch ((ArithmeticOperator)op)
        {
            case ArithmeticOperator.Minus:
                return a - b;
            case ArithmeticOperator.Times:
                return a * b;
            case ArithmeticOperator.Division:
                return a / b;
            default:
                return a + b;
        }
    }

    private static int Alter(int oldValue, int mode, int value)
    {
        return (ValueAlterMode)mode == ValueAlterMode.Increase ? oldValue + value : value;
    }
    #endregion

    #region 类型转换
    private FunctionReturnData IntToFloat(CustomFunction f, Context c) { return ReturnFloat(Int(f, 0, c)); }
    private FunctionReturnData FloatToInt(CustomFunction f, Context c) { return ReturnInt((int)Float(f, 0, c)); }
    private FunctionReturnData VariableToFloat(CustomFunction f, Context c) { return ReturnFloat(TriggerModel.Instance.GetVariableValue(Int(f, 0, c))); }
    private FunctionReturnData VariableToString(CustomFunction f, Context c) { return ReturnObject(TriggerModel.Instance.GetVariableValue(Int(f, 0, c)).ToString()); }
    #endregion

    #region 时间
    private FunctionReturnData NowTimeTotalQuarter(CustomFunction f, Context c) { return ReturnInt(TimeModel.Instance.TotalQuarters); }
    private FunctionReturnData NowTimeHours(CustomFunction f, Context c) { return ReturnInt(TimeModel.Instance.GameDateTime.Hours); }
    private FunctionReturnData TimeSumQuarter(CustomFunction f, Context c) { return ReturnInt(Int(f, 0, c) + Int(f, 1, c)); }
    #endregion

    #region Int
    private FunctionReturnData MinInt(CustomFunction f, Context c) { return ReturnInt(Math.Min(Int(f, 0, c), Int(f, 1, c))); }
    private FunctionReturnData MaxInt(CustomFunction f, Context c) { return ReturnInt(Math.Max(Int(f, 0, c), Int(f, 1, c))); }

    private FunctionReturnData SumInt(CustomFunction f, Context c)
    {
        int sum = 0;
        for (int i = 0; i < f.ArgList.Count; i++)
        {
            sum += Int(f, i, c);
        }
        return ReturnInt(sum);
    }

    private FunctionReturnData MultiplyInt(CustomFunction f, Context c)
    {
        int product = 1;
        for (int i = 0; i < f.ArgList.Count; i++)
        {
            product *= Int(f, i, c);
        }
        return ReturnInt(product);
    }

    private FunctionReturnData CalculateInt(CustomFunction f, Context c) { return ReturnInt(Calculate(Int(f, 0, c), Int(f, 1, c), Int(f, 2, c))); }
    private FunctionReturnData Random(CustomFunction f, Context c) { return ReturnInt(UnityEngine.Random.Range(Int(f, 0, c), Int(f, 1, c) + 1)); }
    private FunctionReturnData ConditionInt(CustomFunction f, Context c) { return ReturnInt(Bool(f, 0, c) ? Int(f, 1, c) : Int(f, 2, c)); }
    private FunctionReturnData FloorValue(CustomFunction f, Context c) { return ReturnInt((int)Math.Floor(Float(f, 0, c))); }
    private FunctionReturnData CeilValue(CustomFunction f, Context c) { return ReturnInt((int)Math.Ceiling(Float(f, 0, c))); }
    private FunctionReturnData RoundValue(CustomFunction f, Context c) { return ReturnInt((int)Math.Round(Float(f, 0, c), MidpointRounding.AwayFromZero)); }
    private FunctionReturnData Formular(CustomFunction f, Context c) { return ReturnInt((int)FormularModel.Instance.GetFormular((string)Object(f, 0, c)).Calculate(c)); }
    private FunctionReturnData VariableValue(CustomFunction f, Context c) { return ReturnInt(TriggerModel.Instance.GetVariableValue(Int(f, 0, c))); }
    #endregion

    #region 文本
    private FunctionReturnData GetText(CustomFunction f, Context c) { return ReturnObject(Singleton<LocalizationManager>.Instance.GetText(Int(f, 0, c))); }

    private FunctionReturnData GetTriggerText(CustomFunction f, Context c)
    {
        Trigger trigger = c.GetObjectArg<Trigger>(ContextArgType.CurTrigger);
        string key = (string)Object(f, 0, c);
        return ReturnObject(trigger != null && trigger.GetLanguageData() != null ? trigger.GetLanguageData().GetText(key) : key);
    }

    private FunctionReturnData Concat(CustomFunction f, Context c)
    {
        var sb = Custom.Util.GetStringBuilder();
        for (int i = 0; i < f.ArgList.Count; i++)
        {
            sb.Append(Object(f, i, c));
        }
        string text = sb.ToString();
        Custom.Util.RecycleStringBuiler(sb);
        return ReturnObject(text);
    }
    #endregion

    #region Float
    private FunctionReturnData CalculateFloat(CustomFunction f, Context c) { return ReturnFloat(Calculate(Float(f, 0, c), Int(f, 1, c), Float(f, 2, c))); }
    private FunctionReturnData FloorFloat(CustomFunction f, Context c) { return ReturnFloat((float)Math.Floor(Float(f, 0, c))); }
    private FunctionReturnData CeilFloat(CustomFunction f, Context c) { return ReturnFloat((float)Math.Ceiling(Float(f, 0, c))); }
    private FunctionReturnData MaxFloat(CustomFunction f, Context c) { return ReturnFloat(Math.Max(Float(f, 0, c), Float(f, 1, c))); }
    private FunctionReturnData MinFloat(CustomFunction f, Context c) { return ReturnFloat(Math.Min(Float(f, 0, c), Float(f, 1, c))); }
    private FunctionReturnData ClampFloat(CustomFunction f, Context c) { return ReturnFloat(UnityEngine.Mathf.Clamp(Float(f, 0, c), Float(f, 1, c), Float(f, 2, c))); }
    private FunctionReturnData RandFloat(CustomFunction f, Context c) { return ReturnFloat(UnityEngine.Random.Range(Float(f, 0, c), Float(f, 1, c))); }
    #endregion

    #region 条件
    private FunctionReturnData CompareValue(CustomFunction f, Context c) { return ReturnBool(Compare(Int(f, 0, c), Int(f, 2, c), Int(f, 1, c))); }
    private FunctionReturnData CompareFloat(CustomFunction f, Context c) { return ReturnBool(Compare(Float(f, 0, c), Float(f, 2, c), Int(f, 1, c))); }
    private FunctionReturnData Not(CustomFunction f, Context c) { return ReturnBool(!Bool(f, 0, c)); }
    private FunctionReturnData CheckString(CustomFunction f, Context c) { return ReturnBool(((string)Object(f, 0, c) ?? string.Empty).Contains((string)Object(f, 1, c) ?? string.Empty)); }
    private FunctionReturnData AndCondition(CustomFunction f, Context c) { return ReturnBool(Bool(f, 0, c) && Bool(f, 1, c)); }
    private FunctionReturnData OrCondition(CustomFunction f, Context c) { return ReturnBool(Bool(f, 0, c) || Bool(f, 1, c)); }

    private FunctionReturnData MultipleAndCondition(CustomFunction f, Context c)
    {
        bool result = true;
        for (int i = 0; i < f.ArgList.Count && result; i++)
        {
            result = Bool(f, i, c);
        }
        return ReturnBool(result);
    }

    private FunctionReturnData MultipleOrCondition(CustomFunction f, Context c)
    {
        bool result = false;
        for (int i = 0; i < f.ArgList.Count && !result; i++)
        {
            result = Bool(f, i, c);
        }
        return ReturnBool(result);
    }

    private FunctionReturnData CheckVariable(CustomFunction f, Context c)
    {
        return ReturnBool(Compare(TriggerModel.Instance.GetVariableValue(Int(f, 0, c)), Int(f, 2, c), Int(f, 1, c)));
    }
    #endregion

    #region 行动
    private FunctionReturnData SetTriggerState(CustomFunction f, Context c)
    {
        TriggerModel.Instance.SetTriggerState((string)Object(f, 0, c), Bool(f, 1, c));
        return GetReturnData();
    }

    private FunctionReturnData AddDynamicTrigger(CustomFunction f, Context c)
    {
        return ReturnInt(TriggerModel.Instance.AddDynamicTrigger((string)Object(f, 0, c)).ID);
    }

    private FunctionReturnData RemoveDynamicTrigger(CustomFunction f, Context c)
    {
        TriggerModel.Instance.RemoveDynamicTrigger(Int(f, 0, c));
        return GetReturnData();
    }

    private FunctionReturnData SetVariable(CustomFunction f, Context c)
    {
        int id = Int(f, 0, c);
        TriggerModel.Instance.SetVariableValue(id, Alter(TriggerModel.Instance.GetVariableValue(id), Int(f, 1, c), Int(f, 2, c)));
        return GetReturnData();
    }

    private FunctionReturnData SetVariableByFormular(CustomFunction f, Context c)
    {
        int id = Int(f, 0, c);
        int value = (int)FormularModel.Instance.GetFormular((string)Object(f, 2, c)).Calculate(c);
        TriggerModel.Instance.SetVariableValue(id, Alter(TriggerModel.Instance.GetVariableValue(id), Int(f, 1, c), value));
        return GetReturnData();
    }

    /// <summary>
    /// Runs the second argument's action when the condition holds, else the third's (if set).
    /// </summary>
    private FunctionReturnData ConditionalControl(CustomFunction f, Context c)
    {
        FunctionArg branch = f.GetArg(Bool(f, 0, c) ? 1 : 2);
        if (branch.FunctionValue != null)
        {
            RecycleReturnData(branch.FunctionValue.Execute(c));
        }
        return GetReturnData();
    }

    private FunctionReturnData ShowPrompt(CustomFunction f, Context c)
    {
        EventDispatcher.Broadcast<string, string, Action, bool>("Prompt.ShowPrompt", string.Empty, Convert.ToString(Object(f, 0, c)), null, false);
        return GetReturnData();
    }
    #endregion

    #region 剧情
    private FunctionReturnData SetQuestStage(CustomFunction f, Context c)
    {
        QuestModel.Instance.SetQuestStage((string)Object(f, 0, c), Int(f, 1, c));
        return GetReturnData();
    }

    /// <summary>
    /// Sets the stage of the random quest whose trigger runs.
    /// </summary>
    private FunctionReturnData SetRandomQuestStage(CustomFunction f, Context c)
    {
        var questData = c.GetObjectArg<RandomQuestData>(ContextArgType.TriggerRandomQuest);
        if (questData != null)
        {
            RandomQuestModel.Instance.SetQuestStage(questData, Int(f, 0, c));
        }
        return GetReturnData();
    }
    #endregion

    #region 上下文
    private FunctionReturnData ClickedDialogButtonIndex(CustomFunction f, Context c) { return ReturnInt(c.GetIntArg(ContextArgType.ClickedButtonIndex)); }
    private FunctionReturnData TriggerCharacterEntity(CustomFunction f, Context c) { return ReturnObject(c.GetObjectArg<MapEntityData>(ContextArgType.TriggerMapEntity)); }
    private FunctionReturnData TriggerItemEntity(CustomFunction f, Context c) { return ReturnObject(c.GetObjectArg<MapEntityData>(ContextArgType.TriggerMapEntity)); }
    private FunctionReturnData TriggerEnvObjEntity(CustomFunction f, Context c) { return ReturnObject(c.GetObjectArg<MapEntityData>(ContextArgType.TriggerMapEntity)); }
    #endregion

    #region 参数读取(对象)
    /// <summary>
    /// An entity argument: the entity a function returned, or the ID typed in the editor.
    /// </summary>
    private MapEntityData Entity(CustomFunction f, int index, Context c)
    {
        object value = Object(f, index, c);
        return value as MapEntityData ?? (value is string id && id.Length > 0 ? MapEntityModel.Instance.GetEntityData(id) : null);
    }

    private Character Chr(CustomFunction f, int index, Context c) { return Object(f, index, c) as Character; }
    private BattleEntity BattleEntity(CustomFunction f, int index, Context c) { return Object(f, index, c) as BattleEntity; }
    private ItemData ItemData(CustomFunction f, int index, Context c) { return Object(f, index, c) as ItemData; }
    private string String(CustomFunction f, int index, Context c) { return Convert.ToString(Object(f, index, c)); }

    /// <summary>
    /// A random quest argument: the quest a function returned, or the running quest of the
    /// template ID typed in the editor.
    /// </summary>
    private RandomQuestData RandomQuest(CustomFunction f, int index, Context c)
    {
        object value = Object(f, index, c);
        if (value is string infoID)
        {
            foreach (var questData in RandomQuestModel.Instance.GetAllQuestDataMap().Values)
            {
                if (questData.InfoID == infoID)
                    return questData;
            }
        }
        return value as RandomQuestData;
    }

    /// <summary>
    /// A MapRegion value is "mapID/regionID".
    /// </summary>
    private static string MapRegion(string locationID, string regionID) { return locationID + "/" + regionID; }

    private static List<Character> Characters(List<int> idList)
    {
        var list = new List<Character>();
        foreach (int id in idList)
        {
            list.Add(CharacterModel.Instance.GetChrByID(id));
        }
        return list;
    }
    #endregion

    #region 角色
    private FunctionReturnData GetSchoolPrestige(CustomFunction f, Context c) { return ReturnInt(SchoolModel.Instance.GetPrestige()); }
    private FunctionReturnData GetCharacterProperty(CustomFunction f, Context c) { return ReturnInt(Chr(f, 0, c)?.GetCurrentValue((CharacterPropertyType)Int(f, 1, c)) ?? 0); }
    private FunctionReturnData GetCharacterPropertyMax(CustomFunction f, Context c) { return ReturnInt(Chr(f, 0, c)?.GetMaxValue((CharacterPropertyType)Int(f, 1, c)) ?? 0); }
    private FunctionReturnData GetFilterCharacter(CustomFunction f, Context c) { return ReturnObject(c.GetObjectArg<Character>(ContextArgType.FilterCharacter)); }
    private FunctionReturnData GetEnumCharacter(CustomFunction f, Context c) { return ReturnObject(c.GetObjectArg<Character>(ContextArgType.EnumCharacter)); }
    private FunctionReturnData GetLeader(CustomFunction f, Context c) { return ReturnObject(CharacterModel.Instance.GetLeader()); }
    private FunctionReturnData GetCharacterFromEntityData(CustomFunction f, Context c) { return ReturnObject(Entity(f, 0, c)?.GetTarget<Character>()); }
    private FunctionReturnData GetCharacterID(CustomFunction f, Context c) { return ReturnInt(Chr(f, 0, c)?.ID ?? -1); }
    private FunctionReturnData GetCharacterByID(CustomFunction f, Context c) { return ReturnObject(CharacterModel.Instance.GetChrByID(Int(f, 0, c))); }
    private FunctionReturnData GetCharacterName(CustomFunction f, Context c) { return ReturnObject(Chr(f, 0, c)?.GetFullName()); }
    #endregion

    #region 角色组
    private FunctionReturnData GetPlayerCharacterList(CustomFunction f, Context c) { return ReturnObject(Characters(CharacterModel.Instance.GetPlayerChrIDList())); }
    private FunctionReturnData GetTravelPlayerList(CustomFunction f, Context c) { return ReturnObject(Characters(MapModel.Instance.GetPlayerChrIDList())); }

    /// <summary>
    /// The player's characters for whom the condition holds; the condition reads each one as the
    /// selected character (GetFilterCharacter).
    /// </summary>
    private FunctionReturnData GetPlayerCharacterListMatching(CustomFunction f, Context c)
    {
        var list = Characters(CharacterModel.Instance.GetPlayerChrIDList());
        object filterCharacter = c.GetObjectArg<object>(ContextArgType.FilterCharacter);
        list.RemoveAll(chr =>
        {
            c.SetObjectArg(ContextArgType.FilterCharacter, chr);
            return !Bool(f, 0, c);
        });
        c.SetObjectArg(ContextArgType.FilterCharacter, filterCharacter);
        return ReturnObject(list);
    }

    private FunctionReturnData GetRandomCharacterFromList(CustomFunction f, Context c)
    {
        var list = Object(f, 0, c) as List<Character>;
        return ReturnObject(list != null && list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : null);
    }

    private FunctionReturnData GetCharacterListAmount(CustomFunction f, Context c) { return ReturnInt((Object(f, 0, c) as List<Character>)?.Count ?? 0); }
    #endregion

    #region 武功
    /// <summary>
    /// The level is the character's own; the other properties are the skill's.
    /// </summary>
    private FunctionReturnData GetMartialProperty(CustomFunction f, Context c)
    {
        var data = Object(f, 0, c) as MartialSkillData;
        int type = Int(f, 1, c);
        if (data == null)
            return ReturnInt(0);
        return ReturnInt(type == (int)MartialProperty.Level ? data.Level : MartialSkillModel.Instance.GetSkillInfoByID(data.ID).GetProperty(type));
    }

    private FunctionReturnData GetMoveProperty(CustomFunction f, Context c) { return ReturnInt((Object(f, 0, c) as MartialMovesInfo)?.GetProperty(Int(f, 1, c)) ?? 0); }
    private FunctionReturnData GetSpecificTypeMartial(CustomFunction f, Context c) { return ReturnObject(Chr(f, 0, c)?.GetMartialSkillByType(Int(f, 1, c), true)); }
    private FunctionReturnData GetSpecifigEquipedMartial(CustomFunction f, Context c) { return ReturnObject(EquipedMartial(Chr(f, 0, c), String(f, 1, c))); }
    private FunctionReturnData GetChrSpecificMartial(CustomFunction f, Context c) { return ReturnObject(Chr(f, 0, c)?.GetMartialSkill(String(f, 1, c))); }

    private static MartialSkillData EquipedMartial(Character chr, string martialID)
    {
        return chr != null && chr.EquipMartialSkillMap != null && chr.EquipMartialSkillMap.ContainsValue(martialID) ? chr.GetMartialSkill(martialID) : null;
    }

    /// <summary>
    /// What the character wears in the place: the weapon, or the cloth for the body and armour.
    /// </summary>
    private FunctionReturnData GetChrEquipment(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        switch ((EquipmentPosition)Int(f, 1, c))
        {
            case EquipmentPosition.Weapon:
                return ReturnObject(chr?.GetWeapon());
            case EquipmentPosition.Body:
            case EquipmentPosition.Armor:
                return ReturnObject(chr?.GetArmor());
            default:
                return ReturnObject(null);
        }
    }

    private FunctionReturnData GetCharacterWeaponProperty(CustomFunction f, Context c) { return ReturnInt(Chr(f, 0, c)?.GetWeapon()?.GetProperty((ItemProperty)Int(f, 1, c)) ?? 0); }
    #endregion

    #region 修改器角色
    private FunctionReturnData ModifierMartialMove(CustomFunction f, Context c)
    {
        var modifier = Object(f, 0, c) as Modifier;
        return ReturnObject(modifier != null ? modifier.MartialID + "/" + modifier.MovesID : null);
    }

    private FunctionReturnData ModifierCasterChr(CustomFunction f, Context c) { return ReturnObject(Object(f, 0, c) is Modifier modifier ? CharacterModel.Instance.GetChrByID(modifier.CasterChrID) : null); }
    private FunctionReturnData ModifierTargetChr(CustomFunction f, Context c) { return ReturnObject(Object(f, 0, c) is Modifier modifier ? CharacterModel.Instance.GetChrByID(modifier.TargetChrID) : null); }
    #endregion

    #region 战斗实体
    private FunctionReturnData GetBattleEntityChr(CustomFunction f, Context c) { return ReturnObject(BattleEntity(f, 0, c)?.mChr); }
    private FunctionReturnData GetBattleEntityAtkMartial(CustomFunction f, Context c) { return ReturnObject(BattleEntity(f, 0, c)?.CurrentAction?.AtkMartialData); }
    private FunctionReturnData GetBattleEntityDodgeMartial(CustomFunction f, Context c) { return ReturnObject(BattleEntity(f, 0, c)?.CurrentAction?.DodgeMartialData); }
    private FunctionReturnData GetBattleEntityParryMartial(CustomFunction f, Context c) { return ReturnObject(BattleEntity(f, 0, c)?.CurrentAction?.ParryMartialData); }
    private FunctionReturnData GetBattleEntityAtkMoveInfo(CustomFunction f, Context c) { return ReturnObject(BattleEntity(f, 0, c)?.CurrentAction?.AtkMovesInfo); }
    private FunctionReturnData GetBattleEntityDodgeMoveInfo(CustomFunction f, Context c) { return ReturnObject(BattleEntity(f, 0, c)?.CurrentAction?.DodgeMovesInfo); }
    private FunctionReturnData GetBattleEntityParryMoveInfo(CustomFunction f, Context c) { return ReturnObject(BattleEntity(f, 0, c)?.CurrentAction?.ParryMovesInfo); }
    private FunctionReturnData GetBattleEntityProperty(CustomFunction f, Context c) { return ReturnInt(BattleEntity(f, 0, c)?.mChr?.GetCurrentValue((CharacterPropertyType)Int(f, 1, c)) ?? 0); }
    private FunctionReturnData GetBattleEntityPropertyMax(CustomFunction f, Context c) { return ReturnInt(BattleEntity(f, 0, c)?.mChr?.GetMaxValue((CharacterPropertyType)Int(f, 1, c)) ?? 0); }
    private FunctionReturnData GetBattleEntitySpecificTypeMartial(CustomFunction f, Context c) { return ReturnObject(BattleEntity(f, 0, c)?.mChr?.GetMartialSkillByType(Int(f, 1, c), true)); }
    private FunctionReturnData GetBattleEntitySpecifigEquipedMartial(CustomFunction f, Context c) { return ReturnObject(EquipedMartial(BattleEntity(f, 0, c)?.mChr, String(f, 1, c))); }
    private FunctionReturnData GetBattleEntitySpecificMartial(CustomFunction f, Context c) { return ReturnObject(BattleEntity(f, 0, c)?.mChr?.GetMartialSkill(String(f, 1, c))); }

    /// <summary>
    /// The school's criminal value is borne by the player's side; the other side has none.
    /// </summary>
    private FunctionReturnData GetBattleEntityCriminalValue(CustomFunction f, Context c)
    {
        var entity = BattleEntity(f, 0, c);
        return ReturnInt(entity != null && entity.Team == (int)TeamType.My ? CriminalModel.Instance.mUserData.CriminalValue : 0);
    }

    private FunctionReturnData GenericHit(CustomFunction f, Context c) { return ReturnInt(MartialSkillModel.Instance.CalcMoveHit(Int(f, 0, c), Int(f, 1, c), Int(f, 2, c)) > 0 ? 1 : 0); }
    private FunctionReturnData GenericHit2(CustomFunction f, Context c) { return ReturnInt(MartialSkillModel.Instance.CalcMoveHit2(Int(f, 0, c), Int(f, 1, c)) > 0 ? 1 : 0); }
    private FunctionReturnData GenericDamage(CustomFunction f, Context c) { return ReturnInt(MartialSkillModel.Instance.CalcMoveDamage(Int(f, 0, c), Int(f, 1, c), Int(f, 2, c))); }
    #endregion

    #region 物品
    private FunctionReturnData GetItemDataAmount(CustomFunction f, Context c) { return ReturnInt(ItemData(f, 0, c)?.Amount ?? 0); }
    private FunctionReturnData GetItemDataInfoID(CustomFunction f, Context c) { return ReturnObject(ItemData(f, 0, c)?.InfoID); }
    private FunctionReturnData GetOwnedItemAmount(CustomFunction f, Context c) { return ReturnInt(ItemModel.Instance.GetInventoryItemAmount(String(f, 0, c))); }
    private FunctionReturnData GetBackpackItemAmount(CustomFunction f, Context c) { return ReturnInt(ItemAmount(ItemModel.Instance.mUserData.BackpackDict.Values, String(f, 0, c))); }
    private FunctionReturnData GetItemWeight(CustomFunction f, Context c) { return ReturnInt(ItemData(f, 0, c)?.GetProperty(ItemProperty.Weight) ?? 0); }
    private FunctionReturnData GetSpareLoad(CustomFunction f, Context c) { return ReturnInt(ItemModel.Instance.MaxBackpackLoad - ItemModel.Instance.CurrentBackpackLoad); }
    private FunctionReturnData GetItemValue(CustomFunction f, Context c) { return ReturnInt((int)(ItemData(f, 0, c)?.GetPracticalValue() ?? 0)); }
    private FunctionReturnData GetMoney(CustomFunction f, Context c) { return ReturnInt(ItemModel.Instance.GetMoney()); }

    /// <summary>
    /// The amount of the item info in the lists of item IDs.
    /// </summary>
    private static int ItemAmount(IEnumerable<List<int>> lists, string infoID)
    {
        int amount = 0;
        foreach (var list in lists)
        {
            foreach (int itemID in list)
            {
                var itemData = ItemModel.Instance.GetItemDataByID(itemID);
                if (itemData != null && itemData.InfoID == infoID)
                    amount += itemData.Amount;
            }
        }
        return amount;
    }
    #endregion

    #region 位置
    private FunctionReturnData GetInteractingCharacterEntity(CustomFunction f, Context c) { return ReturnObject(MapModel.Instance.InteractingEntity as CharacterEntity); }
    private FunctionReturnData GetPlayerMapRegion(CustomFunction f, Context c) { return ReturnObject(MapRegion(MapModel.Instance.mUserData.LocationID, MapModel.Instance.mUserData.RegionID)); }

    private FunctionReturnData GetEntityMapRegion(CustomFunction f, Context c)
    {
        var entity = Entity(f, 0, c);
        return ReturnObject(entity != null ? MapRegion(entity.LocationID, entity.RegionID) : null);
    }

    private FunctionReturnData GetRegionEntityAmount(CustomFunction f, Context c) { return ReturnInt(RegionEntityAmount(String(f, 0, c), null)); }
    private FunctionReturnData GetRegionSpecificEntityAmount(CustomFunction f, Context c) { return ReturnInt(RegionEntityAmount(String(f, 0, c), String(f, 1, c))); }

    /// <summary>
    /// The entities in the "mapID/regionID", only those of the entity info when one is given.
    /// </summary>
    private static int RegionEntityAmount(string mapRegion, string infoID)
    {
        int amount = 0;
        foreach (var entity in MapEntityModel.Instance.GetAllEntityDataMap().Values)
        {
            if (MapRegion(entity.LocationID, entity.RegionID) == mapRegion && (infoID == null || entity.InfoID == infoID))
                amount++;
        }
        return amount;
    }

    private FunctionReturnData GetEnvObjSpecificItemAmount(CustomFunction f, Context c)
    {
        var backpack = Entity(f, 0, c)?.GetBackpackList();
        return ReturnInt(backpack != null ? ItemAmount(new[] { backpack }, String(f, 1, c)) : 0);
    }

    private FunctionReturnData GetMapFromMapRegion(CustomFunction f, Context c) { return ReturnObject(String(f, 0, c).Split('/')[0]); }
    #endregion

    #region 基建
    private FunctionReturnData GetBuildingID(CustomFunction f, Context c) { return ReturnInt((Object(f, 0, c) as BuildingData)?.ID ?? -1); }
    private FunctionReturnData GetBuildingByID(CustomFunction f, Context c) { return ReturnObject(BuildingModel.Instance.GetBuildingDataByID(Int(f, 0, c))); }
    private FunctionReturnData GetBuildingName(CustomFunction f, Context c) { return ReturnObject(Object(f, 0, c) is BuildingData data ? BuildingModel.Instance.GetBuildingName(data.InfoID) : null); }
    private FunctionReturnData BuildingAmount(CustomFunction f, Context c) { return ReturnInt(BuildingModel.Instance.GetBuildingCount(Int(f, 0, c))); }

    private FunctionReturnData GetFinishedDamagedBuildingIDList(CustomFunction f, Context c)
    {
        var list = new List<int>();
        foreach (var data in BuildingModel.Instance.GetAllBuildingData().Values)
        {
            if (data.BuildStatus == (int)CityBuildStatus.Finished && data.Durability > 0)
                list.Add(data.ID);
        }
        return ReturnObject(list);
    }

    private FunctionReturnData InjuryProgress(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        InjuryData injury = null;
        chr?.InjuryMap?.TryGetValue(String(f, 1, c), out injury);
        return ReturnInt(injury?.Value ?? 0);
    }
    #endregion

    #region 随机任务
    private FunctionReturnData GetCurRandomQuest(CustomFunction f, Context c) { return ReturnObject(c.GetObjectArg<RandomQuestData>(ContextArgType.TriggerRandomQuest)); }

    private FunctionReturnData GetRandomQuestEntity(CustomFunction f, Context c)
    {
        var questData = RandomQuest(f, 0, c);
        int index = Int(f, 1, c);
        return ReturnObject(questData != null && index >= 0 && index < questData.EntityIDList.Count ? MapEntityModel.Instance.GetEntityData(questData.EntityIDList[index]) : null);
    }

    private FunctionReturnData GetRandomQuestTrigger(CustomFunction f, Context c)
    {
        var questData = RandomQuest(f, 0, c);
        int index = Int(f, 1, c);
        var triggerList = questData != null ? RandomQuestModel.Instance.GetQuestInfo(questData.InfoID).TriggerList : null;
        return ReturnObject(triggerList != null && index >= 0 && index < triggerList.Count ? triggerList[index].TriggerID : null);
    }

    private FunctionReturnData GetRandomQuestItem(CustomFunction f, Context c)
    {
        var questData = RandomQuest(f, 0, c);
        int index = Int(f, 1, c);
        return ReturnObject(questData != null && index >= 0 && index < questData.ItemList.Count ? ItemModel.Instance.GetItemDataByID(questData.ItemList[index].ItemDataID) : null);
    }
    #endregion

    #region 文本与列表
    private FunctionReturnData GetReplaceText(CustomFunction f, Context c) { return ReturnObject(String(f, 0, c).ReplaceParam(String(f, 1, c), String(f, 2, c))); }
    private FunctionReturnData GetIntListLength(CustomFunction f, Context c) { return ReturnInt((Object(f, 0, c) as List<int>)?.Count ?? 0); }
    private FunctionReturnData GetStringListLength(CustomFunction f, Context c) { return ReturnInt((Object(f, 0, c) as List<string>)?.Count ?? 0); }

    private FunctionReturnData GetIntListRandomValue(CustomFunction f, Context c)
    {
        var list = Object(f, 0, c) as List<int>;
        return ReturnInt(list != null && list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : 0);
    }

    private FunctionReturnData GetStringListRandomValue(CustomFunction f, Context c)
    {
        var list = Object(f, 0, c) as List<string>;
        return ReturnObject(list != null && list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : null);
    }
    #endregion

    #region 修改器
    private FunctionReturnData ModifierID(CustomFunction f, Context c) { return ReturnObject((Object(f, 0, c) as Modifier)?.InfoID); }
    private FunctionReturnData ModifierStack(CustomFunction f, Context c) { return ReturnInt((Object(f, 0, c) as Modifier)?.Stack ?? 0); }
    private FunctionReturnData ModifierMartialID(CustomFunction f, Context c) { return ReturnObject((Object(f, 0, c) as Modifier)?.MartialID); }
    private FunctionReturnData GetModifier(CustomFunction f, Context c) { return ReturnObject(ModifierModel.Instance.GetModifier(Int(f, 0, c))); }

    private FunctionReturnData SetModifierCacheValue(CustomFunction f, Context c)
    {
        if (Object(f, 0, c) is Modifier modifier)
        {
            modifier.CacheValue = Int(f, 1, c);
        }
        return GetReturnData();
    }
    #endregion
}
