/*
 * Runs the scripted functions used by triggers, formulas and editor data. Init scans this class
 * for private instance methods that take (CustomFunction, Context) and return FunctionReturnData,
 * and maps each method by its own name, so the method name is the function type that Execute
 * dispatches on. Each function reads its arguments through Int, Float, Bool, Object and the typed
 * readers, which evaluate the argument against the context and hand its return data back to the
 * pool. Each function answers with pooled data from ReturnInt, ReturnFloat, ReturnBool,
 * ReturnObject or a bare GetReturnData. Function types without a method fall back to the context
 * slot of that name.
 */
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
    /// <summary>
    /// Set in Init; LoadGameData and Execute log through it, so Init must run first.
    /// </summary>
    private ILogService mLogService;
    public FunctionGameData mGameData;
    public FunctionArgGameData mArgGameData;
    /// <summary>
    /// Return data handed back by RecycleReturnData and reused by GetReturnData, so a data object
    /// must not be read after it is recycled.
    /// </summary>
    private readonly Stack<FunctionReturnData> mReturnDataPool = new Stack<FunctionReturnData>();
    /// <summary>
    /// Function type name to bound method, filled once by Init's scan; renaming a method changes
    /// the function name it answers to.
    /// </summary>
    private Dictionary<string, Func<CustomFunction, Context, FunctionReturnData>> mFuncMap;

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Function";
        mFuncMap = new Dictionary<string, Func<CustomFunction, Context, FunctionReturnData>>();
        // The flags limit the scan to this class's own private instance methods. The static
        // helpers, and the readers that take an index parameter, fail the signature test below and
        // are left out.
        foreach (var method in typeof(FunctionModel).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            var parameters = method.GetParameters();
            if (method.ReturnType == typeof(FunctionReturnData) && parameters.Length == 2 &&
                parameters[0].ParameterType == typeof(CustomFunction) && parameters[1].ParameterType == typeof(Context))
            {
                // Each delegate is bound to this instance, so the calls reach this model's state.
                mFuncMap[method.Name] = (Func<CustomFunction, Context, FunctionReturnData>)Delegate.CreateDelegate(
                    typeof(Func<CustomFunction, Context, FunctionReturnData>), this, method);
            }
        }
        // The configs arrive only when LoadGameData is broadcast, so the config reads below need
        // that event to have run.
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
    }

    public void LoadGameData()
    {
        mGameData = Singleton<DataManager>.Instance.Load<FunctionGameData>(mName, DataType.Game);
        mArgGameData = Singleton<DataManager>.Instance.Load<FunctionArgGameData>("FunctionArg", DataType.Game);
        // If either table is missing, one error is logged; the other table, if it loaded, is still
        // kept.
        if (mGameData == null || mArgGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    public FunctionConfig GetFunctionConfig(string funcType)
    {
        FunctionConfig config = null;
        // A null type gives null without touching the map, as does a type not in the config.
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
        // Example: an argType that is null or missing from FunctionArgTypeConfigMap yields a fresh
        // config with ValueType Int, so such arguments are read and defaulted as integers.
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
        // Matches ReturnType by string equality and lists the keys in the dictionary's enumeration
        // order.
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
        // ValueType comes from the argument kind's config, so an unknown kind becomes Int and
        // starts at 0.
        arg.ValueType = GetFunctionArgConfig(argType).ValueType;
        // Each of the four value types gets its typed zero: 0, 0f, an empty string or false; any
        // other value type leaves Value as the new object had it.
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
        // Pops pooled data when there is any, else allocates; the pool only grows through
        // RecycleReturnData.
        return mReturnDataPool.Count > 0 ? mReturnDataPool.Pop() : new FunctionReturnData();
    }

    public void RecycleReturnData(FunctionReturnData data)
    {
        if (data != null)
        {
            // Reset before pushing, so a reused object carries no values from its previous use;
            // null is ignored.
            data.Reset();
            mReturnDataPool.Push(data);
        }
    }

    /// <summary>
    /// a compared with b by a CompareType, e.g. Less is a &lt; b.
    /// </summary>
    public bool Compare(float a, float b, int compareType)
    {
        // Example: Compare(3, 5, Less) and Compare(5, 5, LargerEqual) are both true. Equal tests
        // exact float equality, and every value outside the five named cases falls to a != b.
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
        // A function type with a method here is answered by that method alone; the context
        // fallback below runs only for types with no method.
        if (mFuncMap.TryGetValue(function.FuncType, out var func))
        {
            return func(function, context);
        }
        FunctionReturnData data = GetReturnData();
        // Enum.TryParse matches the whole type name against the ContextArgType members; a null
        // context or a name that is no member goes to the warning branch.
        if (context != null && Enum.TryParse(function.FuncType, out ContextArgType argType))
        {
            FunctionConfig config = GetFunctionConfig(function.FuncType);
            // An Int return kind reads the slot as an integer into IntValue; a missing config or
            // any other kind reads it as an object into ObjectValue.
            if (config != null && GetFunctionArgConfig(config.ReturnType).ValueType == (int)FunctionValueType.Int)
                data.IntValue = context.GetIntArg(argType);
            else
                data.ObjectValue = context.GetObjectArg<object>(argType);
        }
        else
        {
            // An unimplemented type still returns an empty pooled data object, so callers get a
            // value to recycle rather than null.
            mLogService.LogWarning("函数未实现: " + function.FuncType);
        }
        // The data comes from the pool and belongs to the caller, who hands it back with
        // RecycleReturnData once it is read, as ConditionalControl does.
        return data;
    }

    #region 参数读取
    private int Int(CustomFunction function, int index, Context context)
    {
        // GetValue evaluates the argument, which may itself run a nested function, and returns
        // pooled data.
        var data = function.GetArg(index).GetValue(context);
        // A Float result is truncated toward zero, so 2.7 reads as 2 and -2.7 as -2; any other
        // kind reads IntValue.
        int value = data.ReturnType == FunctionReturnType.Float ? (int)data.FloatValue : data.IntValue;
        // Recycled right after the value is copied out, so each argument read gives its data back
        // to the pool.
        RecycleReturnData(data);
        return value;
    }

    private float Float(CustomFunction function, int index, Context context)
    {
        var data = function.GetArg(index).GetValue(context);
        // An Int result widens to float, so 3 reads as 3f; any other kind reads FloatValue.
        float value = data.ReturnType == FunctionReturnType.Int ? data.IntValue : data.FloatValue;
        RecycleReturnData(data);
        return value;
    }

    private bool Bool(CustomFunction function, int index, Context context)
    {
        var data = function.GetArg(index).GetValue(context);
        // Only BoolValue is read, with no conversion from other kinds.
        bool value = data.BoolValue;
        RecycleReturnData(data);
        return value;
    }

    private object Object(CustomFunction function, int index, Context context)
    {
        var data = function.GetArg(index).GetValue(context);
        // An Int result is boxed into an object; every other kind yields ObjectValue, which
        // callers cast or test with is and as.
        object value = data.ReturnType == FunctionReturnType.Int ? data.IntValue : data.ObjectValue;
        RecycleReturnData(data);
        return value;
    }

    private FunctionReturnData ReturnInt(int value)
    {
        // Each Return helper takes fresh pooled data and sets only its one field.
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
        // op is an ArithmeticOperator number. Example: Calculate(7, Division, 2) gives 3 by
        // integer division, a zero divisor gives 0, and any value other than Minus, Times or
        // Division adds.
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
                // Float division by zero does not throw; it gives an infinity or NaN under IEEE
                // float rules.
                return a / b;
            default:
                return a + b;
        }
    }

    private static int Alter(int oldValue, int mode, int value)
    {
        // Example: Alter(5, Increase, 3) is 8; any other mode replaces the old value, giving 3.
        return (ValueAlterMode)mode == ValueAlterMode.Increase ? oldValue + value : value;
    }
    #endregion

    #region 类型转换
    /// <summary>
    /// FloatToInt truncates toward zero, as the (int) cast does.
    /// </summary>
    private FunctionReturnData IntToFloat(CustomFunction f, Context c) { return ReturnFloat(Int(f, 0, c)); }
    private FunctionReturnData FloatToInt(CustomFunction f, Context c) { return ReturnInt((int)Float(f, 0, c)); }
    /// <summary>
    /// Argument 0 is a trigger variable ID; its value is widened to float here or turned into text
    /// below.
    /// </summary>
    private FunctionReturnData VariableToFloat(CustomFunction f, Context c) { return ReturnFloat(TriggerModel.Instance.GetVariableValue(Int(f, 0, c))); }
    private FunctionReturnData VariableToString(CustomFunction f, Context c) { return ReturnObject(TriggerModel.Instance.GetVariableValue(Int(f, 0, c)).ToString()); }
    #endregion

    #region 时间
    /// <summary>
    /// The time readers answer from TimeModel's current clock.
    /// </summary>
    private FunctionReturnData NowTimeTotalQuarter(CustomFunction f, Context c) { return ReturnInt(TimeModel.Instance.TotalQuarters); }
    private FunctionReturnData NowTimeHours(CustomFunction f, Context c) { return ReturnInt(TimeModel.Instance.GameDateTime.Hours); }
    /// <summary>
    /// Adds two quarter counts: 10 and 6 give 16.
    /// </summary>
    private FunctionReturnData TimeSumQuarter(CustomFunction f, Context c) { return ReturnInt(Int(f, 0, c) + Int(f, 1, c)); }
    #endregion

    #region Int
    private FunctionReturnData MinInt(CustomFunction f, Context c) { return ReturnInt(Math.Min(Int(f, 0, c), Int(f, 1, c))); }
    private FunctionReturnData MaxInt(CustomFunction f, Context c) { return ReturnInt(Math.Max(Int(f, 0, c), Int(f, 1, c))); }

    private FunctionReturnData SumInt(CustomFunction f, Context c)
    {
        // With no arguments the sum is 0; the arguments are read in order.
        int sum = 0;
        for (int i = 0; i < f.ArgList.Count; i++)
        {
            sum += Int(f, i, c);
        }
        return ReturnInt(sum);
    }

    private FunctionReturnData MultiplyInt(CustomFunction f, Context c)
    {
        // Starts at 1, so an empty argument list gives 1.
        int product = 1;
        for (int i = 0; i < f.ArgList.Count; i++)
        {
            product *= Int(f, i, c);
        }
        return ReturnInt(product);
    }

    /// <summary>
    /// The arguments are left operand, operator number and right operand, in that order.
    /// </summary>
    private FunctionReturnData CalculateInt(CustomFunction f, Context c) { return ReturnInt(Calculate(Int(f, 0, c), Int(f, 1, c), Int(f, 2, c))); }
    /// <summary>
    /// Unity's integer Range excludes its maximum, so the +1 makes both bounds reachable: arguments
    /// 1 and 6 draw from 1 to 6.
    /// </summary>
    private FunctionReturnData Random(CustomFunction f, Context c) { return ReturnInt(UnityEngine.Random.Range(Int(f, 0, c), Int(f, 1, c) + 1)); }
    /// <summary>
    /// Only the chosen branch's argument is evaluated, since the conditional operator reads one
    /// side.
    /// </summary>
    private FunctionReturnData ConditionInt(CustomFunction f, Context c) { return ReturnInt(Bool(f, 0, c) ? Int(f, 1, c) : Int(f, 2, c)); }
    /// <summary>
    /// For a float of 2.5, FloorValue gives 2, CeilValue gives 3 and RoundValue, rounding away from
    /// zero, gives 3; -2.5 rounds to -3.
    /// </summary>
    private FunctionReturnData FloorValue(CustomFunction f, Context c) { return ReturnInt((int)Math.Floor(Float(f, 0, c))); }
    private FunctionReturnData CeilValue(CustomFunction f, Context c) { return ReturnInt((int)Math.Ceiling(Float(f, 0, c))); }
    private FunctionReturnData RoundValue(CustomFunction f, Context c) { return ReturnInt((int)Math.Round(Float(f, 0, c), MidpointRounding.AwayFromZero)); }
    /// <summary>
    /// Argument 0 is a formula ID looked up in FormularModel; the float result is truncated to int.
    /// </summary>
    private FunctionReturnData Formular(CustomFunction f, Context c) { return ReturnInt((int)FormularModel.Instance.GetFormular((string)Object(f, 0, c)).Calculate(c)); }
    private FunctionReturnData VariableValue(CustomFunction f, Context c) { return ReturnInt(TriggerModel.Instance.GetVariableValue(Int(f, 0, c))); }
    #endregion

    #region 文本
    /// <summary>
    /// Argument 0 is a localization text ID.
    /// </summary>
    private FunctionReturnData GetText(CustomFunction f, Context c) { return ReturnObject(Singleton<LocalizationManager>.Instance.GetText(Int(f, 0, c))); }

    private FunctionReturnData GetTriggerText(CustomFunction f, Context c)
    {
        // The running trigger's language data supplies the text; with no trigger or no language
        // data the key itself is returned.
        Trigger trigger = c.GetObjectArg<Trigger>(ContextArgType.CurTrigger);
        string key = (string)Object(f, 0, c);
        return ReturnObject(trigger != null && trigger.GetLanguageData() != null ? trigger.GetLanguageData().GetText(key) : key);
    }

    private FunctionReturnData Concat(CustomFunction f, Context c)
    {
        // The builder is borrowed from Custom.Util and given back after ToString; a null argument
        // appends nothing.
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
    /// <summary>
    /// The arguments are left float, operator number and right float.
    /// </summary>
    private FunctionReturnData CalculateFloat(CustomFunction f, Context c) { return ReturnFloat(Calculate(Float(f, 0, c), Int(f, 1, c), Float(f, 2, c))); }
    private FunctionReturnData FloorFloat(CustomFunction f, Context c) { return ReturnFloat((float)Math.Floor(Float(f, 0, c))); }
    private FunctionReturnData CeilFloat(CustomFunction f, Context c) { return ReturnFloat((float)Math.Ceiling(Float(f, 0, c))); }
    private FunctionReturnData MaxFloat(CustomFunction f, Context c) { return ReturnFloat(Math.Max(Float(f, 0, c), Float(f, 1, c))); }
    private FunctionReturnData MinFloat(CustomFunction f, Context c) { return ReturnFloat(Math.Min(Float(f, 0, c), Float(f, 1, c))); }
    /// <summary>
    /// Clamps argument 0 between argument 1 as minimum and argument 2 as maximum.
    /// </summary>
    private FunctionReturnData ClampFloat(CustomFunction f, Context c) { return ReturnFloat(UnityEngine.Mathf.Clamp(Float(f, 0, c), Float(f, 1, c), Float(f, 2, c))); }
    /// <summary>
    /// Unity's float Range can return either end.
    /// </summary>
    private FunctionReturnData RandFloat(CustomFunction f, Context c) { return ReturnFloat(UnityEngine.Random.Range(Float(f, 0, c), Float(f, 1, c))); }
    #endregion

    #region 条件
    /// <summary>
    /// The arguments read value, compare type, value: argument 1 is the CompareType and goes last
    /// to Compare.
    /// </summary>
    private FunctionReturnData CompareValue(CustomFunction f, Context c) { return ReturnBool(Compare(Int(f, 0, c), Int(f, 2, c), Int(f, 1, c))); }
    private FunctionReturnData CompareFloat(CustomFunction f, Context c) { return ReturnBool(Compare(Float(f, 0, c), Float(f, 2, c), Int(f, 1, c))); }
    private FunctionReturnData Not(CustomFunction f, Context c) { return ReturnBool(!Bool(f, 0, c)); }
    /// <summary>
    /// Null texts count as empty, and every text contains the empty one, so a null second argument
    /// always gives true.
    /// </summary>
    private FunctionReturnData CheckString(CustomFunction f, Context c) { return ReturnBool(((string)Object(f, 0, c) ?? string.Empty).Contains((string)Object(f, 1, c) ?? string.Empty)); }
    /// <summary>
    /// The &amp;&amp; and || operators read the second argument only when the first does not settle
    /// the answer.
    /// </summary>
    private FunctionReturnData AndCondition(CustomFunction f, Context c) { return ReturnBool(Bool(f, 0, c) && Bool(f, 1, c)); }
    private FunctionReturnData OrCondition(CustomFunction f, Context c) { return ReturnBool(Bool(f, 0, c) || Bool(f, 1, c)); }

    private FunctionReturnData MultipleAndCondition(CustomFunction f, Context c)
    {
        bool result = true;
        // Stops at the first false argument; with no arguments the result stays true.
        for (int i = 0; i < f.ArgList.Count && result; i++)
        {
            result = Bool(f, i, c);
        }
        return ReturnBool(result);
    }

    private FunctionReturnData MultipleOrCondition(CustomFunction f, Context c)
    {
        bool result = false;
        // Stops at the first true argument; with no arguments the result stays false.
        for (int i = 0; i < f.ArgList.Count && !result; i++)
        {
            result = Bool(f, i, c);
        }
        return ReturnBool(result);
    }

    private FunctionReturnData CheckVariable(CustomFunction f, Context c)
    {
        // Argument 0 is a variable ID, argument 1 the compare type and argument 2 the value
        // compared against.
        return ReturnBool(Compare(TriggerModel.Instance.GetVariableValue(Int(f, 0, c)), Int(f, 2, c), Int(f, 1, c)));
    }
    #endregion

    #region 布尔函数参数
    /// <summary>
    /// An item, or the item that an item entity on the map stands for.
    /// </summary>
    private ItemData Item(CustomFunction f, int index, Context c)
    {
        object value = Object(f, index, c);
        // A value that is neither an ItemData nor a MapEntityData gives null.
        return value as ItemData ?? (value as MapEntityData)?.GetTarget<ItemData>();
    }

    private static AllianceRelationLevel Relation(int allianceID, int otherID)
    {
        var data = AllianceModel.Instance.GetAllianceData(allianceID);
        // An alliance with no data, or with no recorded relation toward otherID, counts as
        // Neutral.
        return data != null && data.RelationMap.TryGetValue(otherID, out var level) ? level : AllianceRelationLevel.Neutral;
    }
    #endregion

    #region 角色与物品条件
    private FunctionReturnData CheckCharacterDispatch(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        // A null character, or one with no work data, gives false whatever the wanted dispatch.
        var workData = chr == null ? null : SchoolModel.Instance.GetWorkData(chr.ID);
        return ReturnBool(workData != null && (int)workData.Dispatch == Int(f, 1, c));
    }

    private FunctionReturnData CheckCharacterSchedule(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        var workData = chr == null ? null : SchoolModel.Instance.GetWorkData(chr.ID);
        // The same reading as the dispatch check, on the Schedule field.
        return ReturnBool(workData != null && (int)workData.Schedule == Int(f, 1, c));
    }

    /// <summary>
    /// A member of the school who is at the school, not travelling.
    /// </summary>
    private FunctionReturnData CheckCharacterInSchool(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        // Membership of the dispatchable list is what counts as being at the school.
        return ReturnBool(chr != null && CharacterModel.Instance.GetPlayerDispatchableChrList().Contains(chr.ID));
    }

    /// <summary>
    /// A missing item gives a null InfoID, which equals only a null second argument.
    /// </summary>
    private FunctionReturnData CheckItemInfo(CustomFunction f, Context c) { return ReturnBool(Item(f, 0, c)?.InfoID == (string)Object(f, 1, c)); }

    private FunctionReturnData CheckSpecificCharacterAttribute(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        // The arguments are character, property type, compare type and value.
        return ReturnBool(chr != null && Compare(chr.GetCurrentValue((CharacterPropertyType)Int(f, 1, c)), Int(f, 3, c), Int(f, 2, c)));
    }

    private FunctionReturnData CheckSpecificCharacterSkill(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        // The arguments are character, skill number, compare type and value.
        return ReturnBool(chr != null && Compare(chr.GetSkillData(Int(f, 1, c)).Level, Int(f, 3, c), Int(f, 2, c)));
    }

    /// <summary>
    /// The level of the martial skill; one the character has not learnt is level 0.
    /// </summary>
    private FunctionReturnData CheckSpecificCharacterMartialSkill(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        // Example: a character who has not learnt the skill compares level 0, so "less than 1"
        // holds; a null character always gives false.
        int level = chr?.GetMartialSkill((string)Object(f, 1, c))?.Level ?? 0;
        return ReturnBool(chr != null && Compare(level, Int(f, 3, c), Int(f, 2, c)));
    }

    private FunctionReturnData CheckGivenItem(CustomFunction f, Context c)
    {
        // Compares the item being handed over, read from the context's ManipulatedItem slot; when
        // there is none, only a null ID matches.
        return ReturnBool(c.GetObjectArg<ItemData>(ContextArgType.ManipulatedItem)?.InfoID == (string)Object(f, 0, c));
    }

    private FunctionReturnData CheckItemType(CustomFunction f, Context c)
    {
        var item = Item(f, 0, c);
        // The item's info supplies the type number compared with argument 1.
        return ReturnBool(item != null && ItemModel.Instance.GetItemInfoByID(item.InfoID).Type == Int(f, 1, c));
    }

    private FunctionReturnData CheckHeadChrInfo(CustomFunction f, Context c)
    {
        var selfMade = Item(f, 0, c)?.SelfMadeData;
        // True only for a self-made head whose source character has the info ID given in argument
        // 1.
        return ReturnBool(selfMade != null && selfMade.Type == SelfMadeType.Head &&
                          CharacterModel.Instance.GetChrByID(selfMade.PartOfChrID)?.InfoID == (string)Object(f, 1, c));
    }
    #endregion

    #region 剧情条件
    /// <summary>
    /// A quest not taken is at stage -1.
    /// </summary>
    private FunctionReturnData CheckQuestStage(CustomFunction f, Context c)
    {
        var questMap = QuestModel.Instance.mUserData.QuestDataMap;
        // Example: checking stage -1 is true while the quest has no entry in QuestDataMap.
        int stage = questMap.TryGetValue((string)Object(f, 0, c), out var data) ? data.Stage : -1;
        return ReturnBool(stage == Int(f, 1, c));
    }

    private FunctionReturnData CheckSwitchStatus(CustomFunction f, Context c)
    {
        // A switch missing from TriggerSwitchMap reads as false, so it matches a wanted false.
        TriggerModel.Instance.mUserData.TriggerSwitchMap.TryGetValue((string)Object(f, 0, c), out bool enable);
        return ReturnBool(enable == Bool(f, 1, c));
    }
    #endregion

    #region 实体与位置条件
    private FunctionReturnData CheckEntityInfo(CustomFunction f, Context c) { return ReturnBool(Entity(f, 0, c)?.InfoID == (string)Object(f, 1, c)); }
    private FunctionReturnData CheckEntityType(CustomFunction f, Context c) { return ReturnBool(Entity(f, 0, c)?.Type == Int(f, 1, c)); }
    /// <summary>
    /// The int? cast lifts a null entity to null, which never equals the wanted state, so a missing
    /// entity gives false.
    /// </summary>
    private FunctionReturnData CheckEntityState(CustomFunction f, Context c) { return ReturnBool((int?)Entity(f, 0, c)?.State == Int(f, 1, c)); }

    private FunctionReturnData CheckCorpseChrInfo(CustomFunction f, Context c)
    {
        // Only entities whose target is a CorpseData pass, and the corpse's character's info ID is
        // compared.
        var corpse = Entity(f, 0, c)?.GetTarget<CorpseData>();
        return ReturnBool(corpse != null && CharacterModel.Instance.GetChrByID(corpse.ChrID)?.InfoID == (string)Object(f, 1, c));
    }

    private FunctionReturnData CheckMapRegion(CustomFunction f, Context c)
    {
        var entity = Entity(f, 0, c);
        // The entity's place is joined as "location/region" and compared with the MapRegion text.
        return ReturnBool(entity != null && entity.LocationID + "/" + entity.RegionID == (string)Object(f, 1, c));
    }

    private FunctionReturnData CheckMap(CustomFunction f, Context c) { return ReturnBool(Entity(f, 0, c)?.LocationID == (string)Object(f, 1, c)); }

    private FunctionReturnData CheckEntityFollow(CustomFunction f, Context c)
    {
        var entity = Entity(f, 0, c);
        var followerList = MapEntityModel.Instance.GetFollowerList();
        // A null follower list or a null entity gives false.
        return ReturnBool(entity != null && followerList != null && followerList.Contains(entity.ID));
    }

    /// <summary>
    /// The player is the school's leader, as the map's triggers hand on.
    /// </summary>
    private FunctionReturnData IsPlayer(CustomFunction f, Context c) { return ReturnBool(Chr(f, 0, c)?.ID == CharacterModel.Instance.mUserData.LeaderChrID); }
    #endregion

    #region 关系条件
    /// <summary>
    /// A missing character gives a null alliance ID, which never equals argument 1.
    /// </summary>
    private FunctionReturnData CompareCharacterFamily(CustomFunction f, Context c) { return ReturnBool(Chr(f, 0, c)?.AllianceID == Int(f, 1, c)); }

    /// <summary>
    /// The relation of the character's alliance toward the given one.
    /// </summary>
    private FunctionReturnData CheckCharacterFamilyRelation(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        // The arguments are character, other alliance ID, compare type and value; the relation
        // level is compared as its number.
        return ReturnBool(chr != null && Compare((int)Relation(chr.AllianceID, Int(f, 1, c)), Int(f, 3, c), Int(f, 2, c)));
    }

    private FunctionReturnData CheckPlayerFamilyRelation(CustomFunction f, Context c)
    {
        // Here argument 0 is the alliance ID, argument 1 the compare type and argument 2 the
        // value, one place earlier than in the character version.
        SchoolModel.Instance.mUserData.RelationMap.TryGetValue(Int(f, 0, c), out var relation);
        return ReturnBool(Compare((int)relation.Level, Int(f, 2, c), Int(f, 1, c)));
    }
    #endregion

    #region 角色组条件
    /// <summary>
    /// A first argument that is not a character list counts as an empty list, so the answer is
    /// false.
    /// </summary>
    private FunctionReturnData CheckCharacterListContainCharacter(CustomFunction f, Context c) { return ReturnBool((Object(f, 0, c) as List<Character> ?? new List<Character>()).Contains(Chr(f, 1, c))); }
    private FunctionReturnData AnyCharacterListCondition(CustomFunction f, Context c) { return ReturnBool(AnyCharacterGives(f, c, true)); }
    /// <summary>
    /// All holds when no character fails: it asks for any false result and negates it, so an empty
    /// list is true for All and false for Any.
    /// </summary>
    private FunctionReturnData AllCharacterListCondition(CustomFunction f, Context c) { return ReturnBool(!AnyCharacterGives(f, c, false)); }

    /// <summary>
    /// Runs the condition for each character of the list in turn, as the enumerated character,
    /// until one gives the result.
    /// </summary>
    private bool AnyCharacterGives(CustomFunction f, Context c, bool result)
    {
        // The slot is saved first and restored after, so a nested enumeration leaves the outer
        // one's character in place.
        var saved = c.GetObjectArg<object>(ContextArgType.EnumCharacter);
        bool found = false;
        foreach (var chr in (Object(f, 0, c) as List<Character> ?? new List<Character>()))
        {
            c.SetObjectArg(ContextArgType.EnumCharacter, chr);
            // found takes the comparison, and the loop ends at the first character whose condition
            // equals result.
            if (found = Bool(f, 1, c) == result)
                break;
        }
        c.SetObjectArg(ContextArgType.EnumCharacter, saved);
        return found;
    }
    #endregion

    #region 行动
    private FunctionReturnData SetTriggerState(CustomFunction f, Context c)
    {
        // Argument 0 is the trigger ID and argument 1 the wanted state.
        TriggerModel.Instance.SetTriggerState((string)Object(f, 0, c), Bool(f, 1, c));
        return GetReturnData();
    }

    private FunctionReturnData AddDynamicTrigger(CustomFunction f, Context c)
    {
        // Answers with the new dynamic trigger's ID, which RemoveDynamicTrigger takes back.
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
        // The arguments are variable ID, alter mode and value; Increase adds to the stored value,
        // and other modes overwrite it.
        TriggerModel.Instance.SetVariableValue(id, Alter(TriggerModel.Instance.GetVariableValue(id), Int(f, 1, c), Int(f, 2, c)));
        return GetReturnData();
    }

    private FunctionReturnData SetVariableByFormular(CustomFunction f, Context c)
    {
        int id = Int(f, 0, c);
        // Argument 2 is the formula ID; its result is truncated to int before Alter, with argument
        // 1 as the mode.
        int value = (int)FormularModel.Instance.GetFormular((string)Object(f, 2, c)).Calculate(c);
        TriggerModel.Instance.SetVariableValue(id, Alter(TriggerModel.Instance.GetVariableValue(id), Int(f, 1, c), value));
        return GetReturnData();
    }

    /// <summary>
    /// Runs the second argument's action when the condition holds, else the third's (if set).
    /// </summary>
    private FunctionReturnData ConditionalControl(CustomFunction f, Context c)
    {
        // Only the chosen branch's action runs; the other is never evaluated.
        FunctionArg branch = f.GetArg(Bool(f, 0, c) ? 1 : 2);
        if (branch.FunctionValue != null)
        {
            // The branch action's own result is recycled at once, and the caller gets a fresh
            // empty one.
            RecycleReturnData(branch.FunctionValue.Execute(c));
        }
        return GetReturnData();
    }

    private FunctionReturnData ShowPrompt(CustomFunction f, Context c)
    {
        // The four type arguments must match the prompt listener's exactly, since the dispatcher
        // only delivers to a delegate of the same argument types.
        EventDispatcher.Broadcast<string, string, Action, bool>("Prompt.ShowPrompt", string.Empty, Convert.ToString(Object(f, 0, c)), null, false);
        return GetReturnData();
    }
    #endregion

    #region 剧情
    private FunctionReturnData SetQuestStage(CustomFunction f, Context c)
    {
        // Argument 0 is the quest ID and argument 1 the stage.
        QuestModel.Instance.SetQuestStage((string)Object(f, 0, c), Int(f, 1, c));
        return GetReturnData();
    }

    /// <summary>
    /// Sets the stage of the random quest whose trigger runs.
    /// </summary>
    private FunctionReturnData SetRandomQuestStage(CustomFunction f, Context c)
    {
        // Outside a random quest's trigger the slot is empty and nothing changes.
        var questData = c.GetObjectArg<RandomQuestData>(ContextArgType.TriggerRandomQuest);
        if (questData != null)
        {
            RandomQuestModel.Instance.SetQuestStage(questData, Int(f, 0, c));
        }
        return GetReturnData();
    }
    #endregion

    #region 行动参数
    /// <summary>
    /// A MapRegion argument, "mapID/regionID", as its two IDs.
    /// </summary>
    private string[] Region(CustomFunction f, int index, Context c)
    {
        // Example: "town/gate" splits into "town" and "gate"; null, or text without a slash, gives
        // a single part, which the callers that check Length > 1 skip.
        return ((string)Object(f, index, c) ?? string.Empty).Split('/');
    }

    private static void ModifyAttribute(Character chr, int property, int mode, int value)
    {
        // Set writes the raw value; every other mode adds value through ChangeStatRawValue.
        if ((ValueAlterMode)mode == ValueAlterMode.Set)
            chr.SetStatRawValue((CharacterPropertyType)property, value);
        else
            chr.ChangeStatRawValue((CharacterPropertyType)property, value);
    }

    /// <summary>
    /// Takes up to amount of the kind from a list of item IDs (a backpack or an entity's).
    /// </summary>
    private static void TakeItems(List<int> list, string infoID, int amount)
    {
        var itemModel = ItemModel.Instance;
        // Walks from the end and stops once amount is met. Example: wanting 5, with stacks of 3
        // and then 4 met from the end, takes the 3 and then 2 of the 4.
        for (int i = list.Count - 1; i >= 0 && amount > 0; i--)
        {
            var itemData = itemModel.GetItemDataByID(list[i]);
            if (itemData != null && itemData.InfoID == infoID)
            {
                int take = Math.Min(amount, itemData.Amount);
                amount -= take;
                // Going backwards keeps the indices not yet visited valid if TakeFromList drops
                // the entry from list.
                itemModel.TakeFromList(itemData, take, list);
            }
        }
    }
    #endregion

    #region 背包物品
    private FunctionReturnData CreateBackpackItem(CustomFunction f, Context c)
    {
        // The arguments are item info ID and amount.
        ItemModel.Instance.CreateItemInBackpack((string)Object(f, 0, c), Int(f, 1, c));
        return GetReturnData();
    }

    /// <summary>
    /// Creates the items in the backpack as far as its load allows.
    /// </summary>
    private FunctionReturnData TryCreateBackpackItem(CustomFunction f, Context c)
    {
        var itemModel = ItemModel.Instance;
        var list = new List<ItemData>();
        // The items are generated first, then each is offered to the backpack; one that does not
        // fit is removed from the item model again.
        itemModel.GenerateItemDataFromInfo((string)Object(f, 0, c), list, Int(f, 1, c));
        foreach (var itemData in list)
        {
            if (!itemModel.TryAddBackpackItem(itemData, itemData.Amount, true))
                itemModel.RemoveItem(itemData.ID);
        }
        return GetReturnData();
    }

    private FunctionReturnData RemoveBackpackItem(CustomFunction f, Context c)
    {
        var itemModel = ItemModel.Instance;
        var info = itemModel.GetItemInfoByID((string)Object(f, 0, c));
        if (info != null)
        {
            // Only the backpack list of the info's type is searched, and that type is broadcast
            // afterwards; an unknown info ID does nothing.
            TakeItems(itemModel.mUserData.BackpackDict[info.Type], info.ID, Int(f, 1, c));
            EventDispatcher.Broadcast("Inventory.OnBackpackChanged", info.Type);
        }
        return GetReturnData();
    }

    private FunctionReturnData RemoveBackpackItemData(CustomFunction f, Context c)
    {
        if (Object(f, 0, c) is ItemData itemData)
            ItemModel.Instance.ConsumeBackpackItemByDataID(itemData.ID, Math.Min(Int(f, 1, c), itemData.Amount), true);
        return GetReturnData();
    }

    private FunctionReturnData ConsumeMoney(CustomFunction f, Context c)
    {
        // The amount is negated, so a positive argument spends money.
        ItemModel.Instance.AddMoney(-Int(f, 0, c));
        return GetReturnData();
    }
    #endregion

    #region 实体
    private FunctionReturnData CreateMapEntity(CustomFunction f, Context c)
    {
        // Argument 2 is the "map/region" the new entities go to; arguments 0 and 1 are the entity
        // info ID and the count.
        var region = Region(f, 2, c);
        var list = new List<MapEntityData>();
        MapEntityModel.Instance.CreateEntityData((string)Object(f, 0, c), Int(f, 1, c), list);
        foreach (var entityData in list)
        {
            MapModel.Instance.MoveEntity(region[0], region[1], entityData);
        }
        return GetReturnData();
    }

    private FunctionReturnData RemoveMapEntity(CustomFunction f, Context c)
    {
        MapEntityModel.Instance.DestructEntity(Entity(f, 0, c));
        return GetReturnData();
    }

    /// <summary>
    /// Removes the entities of the kind that stand in the region.
    /// </summary>
    private FunctionReturnData RemoveRegionEntity(CustomFunction f, Context c)
    {
        var region = Region(f, 1, c);
        // With no slash there is no region part, and null is passed as the region ID.
        var regionInfo = MapModel.Instance.GetRegionInfo(region[0], region.Length > 1 ? region[1] : null);
        string infoID = (string)Object(f, 0, c);
        if (regionInfo != null)
        {
            // A copy of the list is walked, so destroying entities cannot disturb the loop even if
            // it edits EntityIDList.
            foreach (string entityID in regionInfo.EntityIDList.ToArray())
            {
                var entityData = MapEntityModel.Instance.GetEntityData(entityID);
                if (entityData != null && entityData.InfoID == infoID)
                    MapEntityModel.Instance.DestructEntity(entityData);
            }
        }
        return GetReturnData();
    }

    private FunctionReturnData KillCharacterEntity(CustomFunction f, Context c)
    {
        Entity(f, 0, c)?.Die();
        return GetReturnData();
    }

    private FunctionReturnData KillCharacterEntityInfo(CustomFunction f, Context c)
    {
        // Every entity of the info ID in argument 0 dies; a null list means there are none.
        var idList = MapEntityModel.Instance.GetEntityIDList((string)Object(f, 0, c));
        if (idList != null)
        {
            // ToArray copies the IDs first, for the same reason as in the region removal.
            foreach (string entityID in idList.ToArray())
                MapEntityModel.Instance.GetEntityData(entityID)?.Die();
        }
        return GetReturnData();
    }

    private FunctionReturnData CharacterEntityKillPlayer(CustomFunction f, Context c)
    {
        Entity(f, 0, c)?.AttemptToKillPlayer();
        return GetReturnData();
    }

    /// <summary>
    /// The entities of the kind attack the player (those in the player's region do).
    /// </summary>
    private FunctionReturnData CharacterEntityInfoKillPlayer(CustomFunction f, Context c)
    {
        // Like the kill loop above, each entity of the info is asked in turn, and
        // AttemptToKillPlayer decides for each one.
        var idList = MapEntityModel.Instance.GetEntityIDList((string)Object(f, 0, c));
        if (idList != null)
        {
            foreach (string entityID in idList.ToArray())
                MapEntityModel.Instance.GetEntityData(entityID)?.AttemptToKillPlayer();
        }
        return GetReturnData();
    }

    private FunctionReturnData CharacterEntityCompetePlayer(CustomFunction f, Context c)
    {
        Entity(f, 0, c)?.CompetePlayer();
        return GetReturnData();
    }

    private FunctionReturnData Teleport(CustomFunction f, Context c)
    {
        var region = Region(f, 0, c);
        // Moves only when the text holds both a map and a region.
        if (region.Length > 1)
            MapModel.Instance.MoveTo(region[0], region[1], true);
        return GetReturnData();
    }

    private FunctionReturnData MoveEntity(CustomFunction f, Context c)
    {
        var entityData = Entity(f, 0, c);
        var region = Region(f, 1, c);
        if (entityData != null && region.Length > 1)
            MapModel.Instance.MoveEntity(region[0], region[1], entityData);
        return GetReturnData();
    }

    private FunctionReturnData SetOriginLocation(CustomFunction f, Context c)
    {
        var entityData = Entity(f, 0, c);
        var region = Region(f, 1, c);
        if (entityData != null && region.Length > 1)
        {
            entityData.OriginLocationID = region[0];
            entityData.OriginRegionID = region[1];
            // The flag is set together with the new origin IDs.
            entityData.OriginLocationChanged = true;
        }
        return GetReturnData();
    }

    private FunctionReturnData SetEntityFollowPlayer(CustomFunction f, Context c)
    {
        var entityData = Entity(f, 0, c);
        // Argument 1 turns following on or off.
        if (entityData != null)
            MapEntityModel.Instance.SetFollower(entityData.ID, Bool(f, 1, c));
        return GetReturnData();
    }

    private FunctionReturnData SetEntityComatose(CustomFunction f, Context c)
    {
        var entityData = Entity(f, 0, c);
        if (entityData != null)
        {
            entityData.State = EntityState.Comatose;
            // The refresh broadcast carries the entity ID, as EnvironmentEntity.Switch's does.
            EventDispatcher.Broadcast(EventString.Map_RefreshEntityItem, entityData.ID);
        }
        return GetReturnData();
    }

    private FunctionReturnData CreateEntityBackpackItem(CustomFunction f, Context c)
    {
        var entityData = Entity(f, 0, c);
        if (entityData != null)
        {
            var list = new List<ItemData>();
            // The items are generated from the info and only their IDs are added to the entity's
            // list; the arguments are entity, info ID and amount.
            ItemModel.Instance.GenerateItemDataFromInfo((string)Object(f, 1, c), list, Int(f, 2, c));
            foreach (var itemData in list)
                entityData.GetBackpackList().Add(itemData.ID);
        }
        return GetReturnData();
    }

    private FunctionReturnData RemoveEntityBackpackItem(CustomFunction f, Context c)
    {
        var entityData = Entity(f, 0, c);
        if (entityData != null)
            TakeItems(entityData.GetBackpackList(), (string)Object(f, 1, c), Int(f, 2, c));
        return GetReturnData();
    }
    #endregion

    #region 角色信息
    private FunctionReturnData ModifyAllTravelerAttribute(CustomFunction f, Context c)
    {
        // The three arguments are read once, before the loop, and applied to every travelling
        // character.
        int property = Int(f, 0, c), mode = Int(f, 1, c), value = Int(f, 2, c);
        foreach (var chr in Characters(MapModel.Instance.GetPlayerChrIDList()))
            ModifyAttribute(chr, property, mode, value);
        return GetReturnData();
    }

    private FunctionReturnData ModifyAllTravelerMartialSkillLevel(CustomFunction f, Context c)
    {
        string martialID = (string)Object(f, 0, c);
        int mode = Int(f, 1, c), value = Int(f, 2, c);
        // The martial ID, mode and value are read once and applied to each traveller.
        foreach (var chr in Characters(MapModel.Instance.GetPlayerChrIDList()))
            chr.ChangeMartialSkillLevel(martialID, value, (ValueAlterMode)mode);
        return GetReturnData();
    }

    private FunctionReturnData ModifyAllTravelerSkillLevel(CustomFunction f, Context c)
    {
        int skill = Int(f, 0, c), mode = Int(f, 1, c), value = Int(f, 2, c);
        foreach (var chr in Characters(MapModel.Instance.GetPlayerChrIDList()))
            chr.ChangeSkillLevel(skill, value, (ValueAlterMode)mode);
        return GetReturnData();
    }

    private FunctionReturnData ModifySchoolPrestige(CustomFunction f, Context c)
    {
        // The amount is a change to the prestige, not a new value.
        SchoolModel.Instance.ChangePrestige(Int(f, 0, c), true);
        return GetReturnData();
    }

    private FunctionReturnData ModifyAllianceRelation(CustomFunction f, Context c)
    {
        // The arguments are alliance ID, mode and value; the mode, read from argument 1, is passed
        // after the value.
        SchoolModel.Instance.ChangeAllianceRelationValue(Int(f, 0, c), Int(f, 2, c), (ValueAlterMode)Int(f, 1, c), true);
        return GetReturnData();
    }
    #endregion

    #region 开关
    /// <summary>
    /// Switches the environment object on or off (if it isn't already).
    /// </summary>
    private FunctionReturnData SetSwitchState(CustomFunction f, Context c)
    {
        var entityData = Entity(f, 0, c);
        var data = entityData?.GetTarget<EnvironmentObjData>();
        // Switch only toggles, so it runs only when the state differs: asking "on" for an object
        // already on does nothing, and asking "on" for one that is off switches it once.
        if (data != null && data.IsOn != Bool(f, 1, c))
            entityData.Switch();
        return GetReturnData();
    }
    #endregion

    #region 交互
    private FunctionReturnData DisplayMessage(CustomFunction f, Context c)
    {
        // Argument 1 (empty when null) goes first and the text second: the same two-string shape
        // EnvironmentEntity.Switch uses, so both reach the same listeners.
        EventDispatcher.Broadcast(EventString.Map_AddMessage, (string)Object(f, 1, c) ?? string.Empty, Convert.ToString(Object(f, 0, c)));
        return GetReturnData();
    }

    /// <summary>
    /// The text's [ENTITY] is the entity's name.
    /// </summary>
    private FunctionReturnData DisplayMessageFromEntity(CustomFunction f, Context c)
    {
        var entityData = Entity(f, 0, c);
        string text = Convert.ToString(Object(f, 1, c));
        // Without an entity the text keeps its [ENTITY] marker.
        if (entityData != null)
            text = text.ReplaceParam("ENTITY", entityData.GetName());
        EventDispatcher.Broadcast(EventString.Map_AddMessage, (string)Object(f, 2, c) ?? string.Empty, text);
        return GetReturnData();
    }
    #endregion

    #region 角色属性
    private FunctionReturnData ModifySpecificCharacterAttribute(CustomFunction f, Context c)
    {
        // The arguments are character, property, mode and value.
        if (Object(f, 0, c) is Character chr)
            ModifyAttribute(chr, Int(f, 1, c), Int(f, 2, c), Int(f, 3, c));
        return GetReturnData();
    }

    private FunctionReturnData ModifySpecificCharacterMartial(CustomFunction f, Context c)
    {
        if (Object(f, 0, c) is Character chr)
            chr.ChangeMartialSkillLevel((string)Object(f, 1, c), Int(f, 3, c), (ValueAlterMode)Int(f, 2, c));
        return GetReturnData();
    }

    private FunctionReturnData ModifySpecificCharacterSkill(CustomFunction f, Context c)
    {
        if (Object(f, 0, c) is Character chr)
            chr.ChangeSkillLevel(Int(f, 1, c), Int(f, 3, c), (ValueAlterMode)Int(f, 2, c));
        return GetReturnData();
    }

    /// <summary>
    /// A disciple's potential, kept within 0..MaxPotential as the battle's reward keeps it.
    /// </summary>
    private FunctionReturnData SetCharacterPotential(CustomFunction f, Context c)
    {
        // Only characters with player character data have a potential; others are left alone.
        if (Object(f, 0, c) is Character chr && chr.playerCharacterData != null)
        {
            float value = Int(f, 2, c);
            if ((ValueAlterMode)Int(f, 1, c) == ValueAlterMode.Increase)
                value += chr.playerCharacterData.Potential;
            // Example: a potential of 90 increased by 20, with MaxPotential 100, ends at 100;
            // setting it to -5 ends at 0.
            chr.playerCharacterData.Potential = UnityEngine.Mathf.Clamp(value, 0, CharacterModel.Instance.mGameData.MaxPotential);
        }
        return GetReturnData();
    }
    #endregion

    #region 角色组
    /// <summary>
    /// Runs the action once for each character of the group, which it reads as the enumerated
    /// character (GetEnumCharacter).
    /// </summary>
    private FunctionReturnData ForCharacterGroupDoAction(CustomFunction f, Context c)
    {
        // Argument 1 holds the action function itself, run once per character, not a value.
        var action = f.GetArg(1).FunctionValue;
        if (Object(f, 0, c) is System.Collections.IEnumerable group && action != null)
        {
            var characters = new List<Character>();
            foreach (object item in group)
            {
                // Group entries may be characters or character IDs; IDs are resolved, and anything
                // else is dropped.
                var chr = item as Character ?? (item is int chrID ? CharacterModel.Instance.GetChrByID(chrID) : null);
                if (chr != null)
                    characters.Add(chr);
            }
            foreach (var chr in characters)
            {
                // The character is placed in the EnumCharacter slot before each run, where
                // GetEnumCharacter reads it.
                c.SetObjectArg(ContextArgType.EnumCharacter, chr);
                RecycleReturnData(action.Execute(c));
            }
        }
        return GetReturnData();
    }
    #endregion

    #region 仓库
    private FunctionReturnData CreateInventoryItem(CustomFunction f, Context c)
    {
        ItemModel.Instance.CreateItemInInventory((string)Object(f, 0, c), Int(f, 1, c));
        return GetReturnData();
    }

    /// <summary>
    /// Takes the items from the inventory, or nothing when it holds fewer.
    /// </summary>
    private FunctionReturnData RemoveInventoryItem(CustomFunction f, Context c)
    {
        // The arguments are item info ID and amount.
        ItemModel.Instance.ConsumeInventoryItemByInfoID((string)Object(f, 0, c), Int(f, 1, c));
        return GetReturnData();
    }
    #endregion

    #region 修改器行动
    private FunctionReturnData AddModifier(CustomFunction f, Context c)
    {
        // Unlike AddModifierInBattle there is no caster and the start turn is 0; arguments 3 and 2
        // are passed in that order.
        if (Object(f, 0, c) is Character chr)
            chr.AddModifier(null, null, -1, (string)Object(f, 1, c), 0, Int(f, 3, c), Int(f, 2, c));
        return GetReturnData();
    }

    /// <summary>
    /// The caster is the context's casting battle entity; the modifier counts from the target's
    /// current turn.
    /// </summary>
    private FunctionReturnData AddModifierInBattle(CustomFunction f, Context c)
    {
        if (Object(f, 0, c) is BattleEntity target)
        {
            var caster = c.GetObjectArg<BattleEntity>(ContextArgType.CasterBattleEntity);
            // The arguments are target battle entity and modifier info ID, then arguments 3 and 2
            // in that order.
            target.mChr.AddModifier(caster, null, -1, (string)Object(f, 1, c), target.mCurrentTurn, Int(f, 3, c), Int(f, 2, c));
        }
        return GetReturnData();
    }

    private FunctionReturnData RemoveModifier(CustomFunction f, Context c)
    {
        // int.MaxValue as the count takes every stack, so the modifier is removed whatever its
        // stack.
        RemoveModifierStack(Object(f, 0, c) as Character, (string)Object(f, 1, c), int.MaxValue);
        return GetReturnData();
    }

    private FunctionReturnData RemoveModifierWithCount(CustomFunction f, Context c)
    {
        RemoveModifierStack(Object(f, 0, c) as Character, (string)Object(f, 1, c), Int(f, 2, c));
        return GetReturnData();
    }

    /// <summary>
    /// Takes count stacks of the character's modifier of that info; one without stacks is gone.
    /// </summary>
    private static void RemoveModifierStack(Character chr, string infoID, int count)
    {
        // Nothing happens for a null character, a null info ID or a character without that
        // modifier.
        if (chr?.ModifierIDMap == null || infoID == null || !chr.ModifierIDMap.TryGetValue(infoID, out var idList))
            return;
        var modifierModel = ModifierModel.Instance;
        // The IDs are copied so that they can be removed from idList inside the loop.
        foreach (int modifierID in idList.ToArray())
        {
            var modifier = modifierModel.GetModifier(modifierID);
            // Example: stack 3 minus 2 leaves 1 and the modifier stays; minus 5 leaves -2, so it
            // is recycled and dropped. An ID with no modifier is dropped too.
            if (modifier != null && (modifier.Stack -= count) > 0)
                continue;
            modifierModel.RecycleModifier(modifierID);
            idList.Remove(modifierID);
        }
        // The map entry goes once its last modifier is removed.
        if (idList.Count == 0)
            chr.ModifierIDMap.Remove(infoID);
    }
    #endregion

    #region 伤势
    private FunctionReturnData AddInjury(CustomFunction f, Context c)
    {
        // The arguments are character, injury ID and value.
        if (Object(f, 0, c) is Character chr)
            chr.AddInjury((string)Object(f, 1, c), Int(f, 2, c));
        return GetReturnData();
    }
    #endregion

    #region 战斗
    /// <summary>
    /// Wears the fighter's weapon down; one without durability never wears.
    /// </summary>
    private FunctionReturnData ReduceDurability(CustomFunction f, Context c)
    {
        var weapon = (Object(f, 0, c) as BattleEntity)?.mChr.GetWeapon();
        // Example: durability 5 worn by 8 ends at 0, never below.
        if (weapon != null && weapon.GetProperty(ItemProperty.MaxDurability) > 0)
            weapon.SetProperty(ItemProperty.Durability, Math.Max(0, weapon.GetProperty(ItemProperty.Durability) - Int(f, 1, c)));
        return GetReturnData();
    }

    /// <summary>
    /// The fighter drops its weapon, as a disarming move makes it.
    /// </summary>
    private FunctionReturnData Disarm(CustomFunction f, Context c)
    {
        if (Object(f, 0, c) is BattleEntity target && target.mChr.GetWeapon() != null)
        {
            // The weapon is stored as dropped and the disarm flag is set; a floating text is
            // broadcast with the fighter's ID.
            target.DroppedWeapon = target.mChr.GetWeapon();
            target.BeDisarm = true;
            EventDispatcher.Broadcast<int, string>("Battle.AddHurt0", target.ID, Singleton<LocalizationManager>.Instance.GetText(ConstText.WeaponDroppedFloatingMsg));
        }
        return GetReturnData();
    }

    private FunctionReturnData ReduceMP(CustomFunction f, Context c)
    {
        (Object(f, 0, c) as BattleEntity)?.mChr.ChangeStatRawValue(CharacterPropertyType.MP, -Int(f, 1, c));
        return GetReturnData();
    }
    #endregion

    #region 通用交互
    private FunctionReturnData GeneralInteraction(CustomFunction f, Context c)
    {
        // Argument 0 is the general interaction number handed to MapInteractionModel.
        MapInteractionModel.Instance.GeneralInteraction(Int(f, 0, c));
        return GetReturnData();
    }
    #endregion

    #region 测试
    /// <summary>
    /// A new disciple made from the character's info.
    /// </summary>
    private FunctionReturnData ImitateCharacter(CustomFunction f, Context c)
    {
        // The character made from the info is added to the player's characters.
        CharacterModel.Instance.AddPlayerChr(CharacterModel.Instance.AddChrFromInfo((string)Object(f, 0, c)));
        return GetReturnData();
    }
    #endregion

    #region 游戏状态
    private FunctionReturnData StartGame(CustomFunction f, Context c)
    {
        GlobalManager.Instance.StartGame();
        return GetReturnData();
    }
    #endregion

    #region 基建
    private FunctionReturnData ModifierBuildingDurability(CustomFunction f, Context c)
    {
        if (Object(f, 0, c) is BuildingData data)
        {
            // Example: durability 90 increased by 20 ends at 100, and a set to -10 ends at 0; the
            // new value is broadcast with the building ID.
            data.Durability = UnityEngine.Mathf.Clamp(Alter(data.Durability, Int(f, 1, c), Int(f, 2, c)), 0, 100);
            EventDispatcher.Broadcast("Building.UpdateDurability", data.ID, data.Durability);
        }
        return GetReturnData();
    }
    #endregion

    #region 战术
    private FunctionReturnData HPDamageEntity(CustomFunction f, Context c)
    {
        (Object(f, 0, c) as BattleEntity)?.RecieveDamage(Int(f, 1, c), (BattleDamageType)Int(f, 2, c));
        return GetReturnData();
    }

    private FunctionReturnData DoModifierDamage(CustomFunction f, Context c)
    {
        // Damage is dealt only when argument 0 is a Modifier; argument 1 is the target and
        // argument 2 the amount, dealt as Special damage.
        if (Object(f, 0, c) is Modifier)
            (Object(f, 1, c) as BattleEntity)?.RecieveDamage(Int(f, 2, c), BattleDamageType.Special);
        return GetReturnData();
    }

    /// <summary>
    /// The damage is the modifier's cache value (SetModifierCacheValue).
    /// </summary>
    private FunctionReturnData DoModifierCacheDamage(CustomFunction f, Context c)
    {
        // Pairs with SetModifierCacheValue, which stores the amount read here.
        if (Object(f, 0, c) is Modifier modifier)
            (Object(f, 1, c) as BattleEntity)?.RecieveDamage(modifier.CacheValue, BattleDamageType.Special);
        return GetReturnData();
    }

    private FunctionReturnData RecoverEntityMP(CustomFunction f, Context c)
    {
        (Object(f, 0, c) as BattleEntity)?.mChr.ChangeStatRawValue(CharacterPropertyType.MP, Int(f, 1, c));
        return GetReturnData();
    }
    #endregion

    #region 门派活动
    /// <summary>
    /// The school finds items of a kind drawn from its random item list, into the inventory.
    /// </summary>
    private FunctionReturnData GainRandomItemInSchool(CustomFunction f, Context c)
    {
        var list = SchoolModel.Instance.mGameData.RandomItemList;
        // Range's exclusive maximum keeps the index within 0 to Count - 1; an empty or missing
        // list gives nothing.
        if (list != null && list.Count > 0)
            ItemModel.Instance.CreateItemInInventory(list[UnityEngine.Random.Range(0, list.Count)], Int(f, 0, c));
        return GetReturnData();
    }
    #endregion

    #region 上下文
    /// <summary>
    /// The context readers answer straight from a slot; the three trigger entity functions below
    /// all read the same TriggerMapEntity slot.
    /// </summary>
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
        // Example: an empty string gives null without a lookup, and a non-empty one is looked up
        // as an entity ID.
        return value as MapEntityData ?? (value is string id && id.Length > 0 ? MapEntityModel.Instance.GetEntityData(id) : null);
    }

    /// <summary>
    /// The typed readers give null when the argument holds another type.
    /// </summary>
    private Character Chr(CustomFunction f, int index, Context c) { return Object(f, index, c) as Character; }
    private BattleEntity BattleEntity(CustomFunction f, int index, Context c) { return Object(f, index, c) as BattleEntity; }
    private ItemData ItemData(CustomFunction f, int index, Context c) { return Object(f, index, c) as ItemData; }
    /// <summary>
    /// Any value becomes text: an Int argument 3 reads as "3".
    /// </summary>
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
            // The first running quest with that template ID wins; a string with no match falls
            // through and, not being a quest, gives null.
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

    /// <summary>
    /// Each ID is resolved in list order.
    /// </summary>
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
    /// <summary>
    /// A missing character gives 0.
    /// </summary>
    private FunctionReturnData GetCharacterProperty(CustomFunction f, Context c) { return ReturnInt(Chr(f, 0, c)?.GetCurrentValue((CharacterPropertyType)Int(f, 1, c)) ?? 0); }
    private FunctionReturnData GetCharacterPropertyMax(CustomFunction f, Context c) { return ReturnInt(Chr(f, 0, c)?.GetMaxValue((CharacterPropertyType)Int(f, 1, c)) ?? 0); }
    /// <summary>
    /// The filter and enumerated characters come from the context slots that
    /// GetPlayerCharacterListMatching and ForCharacterGroupDoAction fill.
    /// </summary>
    private FunctionReturnData GetFilterCharacter(CustomFunction f, Context c) { return ReturnObject(c.GetObjectArg<Character>(ContextArgType.FilterCharacter)); }
    private FunctionReturnData GetEnumCharacter(CustomFunction f, Context c) { return ReturnObject(c.GetObjectArg<Character>(ContextArgType.EnumCharacter)); }
    private FunctionReturnData GetLeader(CustomFunction f, Context c) { return ReturnObject(CharacterModel.Instance.GetLeader()); }
    private FunctionReturnData GetCharacterFromEntityData(CustomFunction f, Context c) { return ReturnObject(Entity(f, 0, c)?.GetTarget<Character>()); }
    /// <summary>
    /// A missing character gives -1.
    /// </summary>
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
        // Starts from every player character and removes those for whom argument 0 is false.
        var list = Characters(CharacterModel.Instance.GetPlayerChrIDList());
        // The FilterCharacter slot is saved and put back afterwards, so a nested filter does not
        // lose the outer one's character.
        object filterCharacter = c.GetObjectArg<object>(ContextArgType.FilterCharacter);
        list.RemoveAll(chr =>
        {
            // Each candidate is set as the filter character before the condition is read, so
            // GetFilterCharacter inside the condition sees that candidate.
            c.SetObjectArg(ContextArgType.FilterCharacter, chr);
            return !Bool(f, 0, c);
        });
        c.SetObjectArg(ContextArgType.FilterCharacter, filterCharacter);
        return ReturnObject(list);
    }

    private FunctionReturnData GetRandomCharacterFromList(CustomFunction f, Context c)
    {
        var list = Object(f, 0, c) as List<Character>;
        // Empty or non-list input gives null.
        return ReturnObject(list != null && list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : null);
    }

    /// <summary>
    /// Non-list input gives 0.
    /// </summary>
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
        // Example: asking for Level reads the character's learnt level; any other property number
        // comes from the skill's info.
        return ReturnInt(type == (int)MartialProperty.Level ? data.Level : MartialSkillModel.Instance.GetSkillInfoByID(data.ID).GetProperty(type));
    }

    private FunctionReturnData GetMoveProperty(CustomFunction f, Context c) { return ReturnInt((Object(f, 0, c) as MartialMovesInfo)?.GetProperty(Int(f, 1, c)) ?? 0); }
    /// <summary>
    /// The true is passed on to GetMartialSkillByType.
    /// </summary>
    private FunctionReturnData GetSpecificTypeMartial(CustomFunction f, Context c) { return ReturnObject(Chr(f, 0, c)?.GetMartialSkillByType(Int(f, 1, c), true)); }
    private FunctionReturnData GetSpecifigEquipedMartial(CustomFunction f, Context c) { return ReturnObject(EquipedMartial(Chr(f, 0, c), String(f, 1, c))); }
    private FunctionReturnData GetChrSpecificMartial(CustomFunction f, Context c) { return ReturnObject(Chr(f, 0, c)?.GetMartialSkill(String(f, 1, c))); }

    private static MartialSkillData EquipedMartial(Character chr, string martialID)
    {
        // The skill counts as equipped when its ID is among the values of EquipMartialSkillMap;
        // otherwise the answer is null.
        return chr != null && chr.EquipMartialSkillMap != null && chr.EquipMartialSkillMap.ContainsValue(martialID) ? chr.GetMartialSkill(martialID) : null;
    }

    /// <summary>
    /// What the character wears in the place: the weapon, or the cloth for the body and armour.
    /// </summary>
    private FunctionReturnData GetChrEquipment(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        // Any other position gives null.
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
        // Example: martial "A" with move 2 gives "A/2".
        return ReturnObject(modifier != null ? modifier.MartialID + "/" + modifier.MovesID : null);
    }

    /// <summary>
    /// Caster and target are looked up by the character IDs the modifier keeps.
    /// </summary>
    private FunctionReturnData ModifierCasterChr(CustomFunction f, Context c) { return ReturnObject(Object(f, 0, c) is Modifier modifier ? CharacterModel.Instance.GetChrByID(modifier.CasterChrID) : null); }
    private FunctionReturnData ModifierTargetChr(CustomFunction f, Context c) { return ReturnObject(Object(f, 0, c) is Modifier modifier ? CharacterModel.Instance.GetChrByID(modifier.TargetChrID) : null); }
    #endregion

    #region 战斗实体
    private FunctionReturnData GetBattleEntityChr(CustomFunction f, Context c) { return ReturnObject(BattleEntity(f, 0, c)?.mChr); }
    /// <summary>
    /// The battle entity's current action supplies its attack, dodge and parry data; with no
    /// current action the answer is null.
    /// </summary>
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
        // Only the My team side reports the school's criminal value; any other team gives 0.
        return ReturnInt(entity != null && entity.Team == (int)TeamType.My ? CriminalModel.Instance.mUserData.CriminalValue : 0);
    }

    /// <summary>
    /// The hit checks turn a positive result into 1 and anything else into 0.
    /// </summary>
    private FunctionReturnData GenericHit(CustomFunction f, Context c) { return ReturnInt(MartialSkillModel.Instance.CalcMoveHit(Int(f, 0, c), Int(f, 1, c), Int(f, 2, c)) > 0 ? 1 : 0); }
    private FunctionReturnData GenericHit2(CustomFunction f, Context c) { return ReturnInt(MartialSkillModel.Instance.CalcMoveHit2(Int(f, 0, c), Int(f, 1, c)) > 0 ? 1 : 0); }
    private FunctionReturnData GenericDamage(CustomFunction f, Context c) { return ReturnInt(MartialSkillModel.Instance.CalcMoveDamage(Int(f, 0, c), Int(f, 1, c), Int(f, 2, c))); }
    #endregion

    #region 物品
    private FunctionReturnData GetItemDataAmount(CustomFunction f, Context c) { return ReturnInt(ItemData(f, 0, c)?.Amount ?? 0); }
    private FunctionReturnData GetItemDataInfoID(CustomFunction f, Context c) { return ReturnObject(ItemData(f, 0, c)?.InfoID); }
    private FunctionReturnData GetOwnedItemAmount(CustomFunction f, Context c) { return ReturnInt(ItemModel.Instance.GetInventoryItemAmount(String(f, 0, c))); }
    /// <summary>
    /// Counts across every backpack list of every type.
    /// </summary>
    private FunctionReturnData GetBackpackItemAmount(CustomFunction f, Context c) { return ReturnInt(ItemAmount(ItemModel.Instance.mUserData.BackpackDict.Values, String(f, 0, c))); }
    private FunctionReturnData GetItemWeight(CustomFunction f, Context c) { return ReturnInt(ItemData(f, 0, c)?.GetProperty(ItemProperty.Weight) ?? 0); }
    /// <summary>
    /// Example: a maximum load of 100 with 70 carried leaves 30.
    /// </summary>
    private FunctionReturnData GetSpareLoad(CustomFunction f, Context c) { return ReturnInt(ItemModel.Instance.MaxBackpackLoad - ItemModel.Instance.CurrentBackpackLoad); }
    /// <summary>
    /// The practical value is truncated to int; no item gives 0.
    /// </summary>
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
            // Sums the Amount of each matching item: stacks of 2 and 5 give 7.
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
    /// <summary>
    /// The interacting entity counts only when it is a CharacterEntity.
    /// </summary>
    private FunctionReturnData GetInteractingCharacterEntity(CustomFunction f, Context c) { return ReturnObject(MapModel.Instance.InteractingEntity as CharacterEntity); }
    /// <summary>
    /// Answers with the player's place as "location/region".
    /// </summary>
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
            // A null infoID counts every entity in the region; otherwise only those of that info.
            if (MapRegion(entity.LocationID, entity.RegionID) == mapRegion && (infoID == null || entity.InfoID == infoID))
                amount++;
        }
        return amount;
    }

    private FunctionReturnData GetEnvObjSpecificItemAmount(CustomFunction f, Context c)
    {
        var backpack = Entity(f, 0, c)?.GetBackpackList();
        // The single backpack list is wrapped in an array so ItemAmount can be reused.
        return ReturnInt(backpack != null ? ItemAmount(new[] { backpack }, String(f, 1, c)) : 0);
    }

    /// <summary>
    /// The part before the first slash, which is the map ID.
    /// </summary>
    private FunctionReturnData GetMapFromMapRegion(CustomFunction f, Context c) { return ReturnObject(String(f, 0, c).Split('/')[0]); }
    #endregion

    #region 基建
    /// <summary>
    /// A value that is not a building gives -1.
    /// </summary>
    private FunctionReturnData GetBuildingID(CustomFunction f, Context c) { return ReturnInt((Object(f, 0, c) as BuildingData)?.ID ?? -1); }
    private FunctionReturnData GetBuildingByID(CustomFunction f, Context c) { return ReturnObject(BuildingModel.Instance.GetBuildingDataByID(Int(f, 0, c))); }
    private FunctionReturnData GetBuildingName(CustomFunction f, Context c) { return ReturnObject(Object(f, 0, c) is BuildingData data ? BuildingModel.Instance.GetBuildingName(data.InfoID) : null); }
    private FunctionReturnData BuildingAmount(CustomFunction f, Context c) { return ReturnInt(BuildingModel.Instance.GetBuildingCount(Int(f, 0, c))); }

    private FunctionReturnData GetFinishedDamagedBuildingIDList(CustomFunction f, Context c)
    {
        var list = new List<int>();
        foreach (var data in BuildingModel.Instance.GetAllBuildingData().Values)
        {
            // Lists finished buildings whose durability is above 0.
            if (data.BuildStatus == (int)CityBuildStatus.Finished && data.Durability > 0)
                list.Add(data.ID);
        }
        return ReturnObject(list);
    }

    private FunctionReturnData InjuryProgress(CustomFunction f, Context c)
    {
        var chr = Chr(f, 0, c);
        InjuryData injury = null;
        // A missing character, injury map or injury gives 0.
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
        // The index is bounds-checked; an index out of range gives null.
        return ReturnObject(questData != null && index >= 0 && index < questData.EntityIDList.Count ? MapEntityModel.Instance.GetEntityData(questData.EntityIDList[index]) : null);
    }

    private FunctionReturnData GetRandomQuestTrigger(CustomFunction f, Context c)
    {
        var questData = RandomQuest(f, 0, c);
        int index = Int(f, 1, c);
        // Triggers come from the quest's template info, by index.
        var triggerList = questData != null ? RandomQuestModel.Instance.GetQuestInfo(questData.InfoID).TriggerList : null;
        return ReturnObject(triggerList != null && index >= 0 && index < triggerList.Count ? triggerList[index].TriggerID : null);
    }

    private FunctionReturnData GetRandomQuestItem(CustomFunction f, Context c)
    {
        var questData = RandomQuest(f, 0, c);
        int index = Int(f, 1, c);
        // Items come from the quest's own item list, by index.
        return ReturnObject(questData != null && index >= 0 && index < questData.ItemList.Count ? ItemModel.Instance.GetItemDataByID(questData.ItemList[index].ItemDataID) : null);
    }
    #endregion

    #region 文本与列表
    /// <summary>
    /// The arguments are text, marker name and replacement.
    /// </summary>
    private FunctionReturnData GetReplaceText(CustomFunction f, Context c) { return ReturnObject(String(f, 0, c).ReplaceParam(String(f, 1, c), String(f, 2, c))); }
    private FunctionReturnData GetIntListLength(CustomFunction f, Context c) { return ReturnInt((Object(f, 0, c) as List<int>)?.Count ?? 0); }
    private FunctionReturnData GetStringListLength(CustomFunction f, Context c) { return ReturnInt((Object(f, 0, c) as List<string>)?.Count ?? 0); }

    private FunctionReturnData GetIntListRandomValue(CustomFunction f, Context c)
    {
        var list = Object(f, 0, c) as List<int>;
        // Empty or non-list input gives 0; otherwise one value is picked uniformly.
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
            // The stored amount is what DoModifierCacheDamage deals later.
            modifier.CacheValue = Int(f, 1, c);
        }
        return GetReturnData();
    }
    #endregion
}
