/*
 * Stores one argument of a scripted CustomFunction and gives it a text label, an editor and a
 * runtime value. The stored parts are an argument type name, an integer value-type code, a
 * parameter index and a boxed Value. Init scans this class by reflection for private static
 * methods named after each configured argument type plus "_Desc" or "_Edit", and caches them as
 * delegates in two static maps keyed by that type name. ToDesc and EditValue dispatch through
 * those maps by ArgType and fall back to generic handling when no entry exists. So Init has to run
 * after FunctionModel's argument config is loaded; otherwise both maps stay empty and every
 * argument takes the fallback path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class FunctionArg
{
    //序列化的数据
    public string ArgType;//FunctionArg的序列化类型名称
    /// <summary>
    /// Holds a FunctionValueType cast to int. GetValue and ToDesc compare it against Function, Int,
    /// Float, String and Bool, and it picks how Value is unboxed at run time.
    /// </summary>
    public int ValueType;//FunctionArg的数据类型
    /// <summary>
    /// The QuestStage handlers read the quest id from the owning function's ArgList at ParamIndex -
    /// 1. For those argument types ParamIndex must be at least 1, and the argument just before it
    /// must hold the quest id.
    /// </summary>
    public int ParamIndex; //FunctionArg的参数索引，只有不是第一个参数时，这个字段会有内容
    /// <summary>
    /// Handlers store a boxed int, float, bool or string here, or a CustomFunction for nested
    /// calls. GetValue unboxes with exact casts, so the boxed type has to match ValueType.
    /// </summary>
    public object Value;//FunctionArg的值, 如果是function, 保存FunctionInfo对象

    //============================================================
    //快速Get接口
    //============================================================    
    /// <summary>
    /// 获得int数据
    /// </summary>
    [NonSerializedProperty]
    [NonClonedProperty]
    public int IntValue
    {//把object强制转化为int属性
        // Convert.ToInt32 accepts a boxed int, a float (rounded to nearest, ties to even: 2.5f
        // gives 2, 3.5f gives 4) or a numeric string. A null Value gives 0, and a non-numeric
        // string throws FormatException.
        get { return Convert.ToInt32(Value); }
    }
    /// <summary>
    /// 获得float数据
    /// </summary>
    [NonSerializedProperty]
    [NonClonedProperty]
    public float FloatValue
    {
        // Convert.ToSingle turns a null Value into 0f and parses numeric strings. Any other
        // non-convertible object throws.
        get { return Convert.ToSingle(Value); }
    }
    /// <summary>
    /// 获得string对象
    /// </summary>
    [NonSerializedProperty]
    [NonClonedProperty]
    public string StringValue
    {
        // Convert.ToString returns an empty string for a null Value, so the IsNullOrEmpty checks
        // in the _Desc handlers catch both the null and the empty case.
        get { return Convert.ToString(Value); }
    }
    /// <summary>
    /// 获得bool值
    /// </summary>
    [NonSerializedProperty]
    [NonClonedProperty]
    public bool BoolValue
    {
        // Convert.ToBoolean maps null to false and any non-zero number to true, and it parses
        // "True"/"False" strings case-insensitively.
        get { return Convert.ToBoolean(Value); }
    }
    /// <summary>
    /// 获得function对象值
    /// </summary>
    [NonSerializedProperty]
    [NonClonedProperty]
    public CustomFunction FunctionValue
    {
        // Uses an 'as' cast, so this is null whenever Value is not a CustomFunction, including
        // when Value is a plain int or string.
        get { return Value as CustomFunction; }
    }

    //Dictionary的key对应的是所有以_Desc结尾的函数表 ；Value表示对应的委托，类型是Func,参数是CustomFunction，FunctionArg,返回值是string
    static Dictionary<string, Func<CustomFunction, FunctionArg, string>> mDescHandlerMap = new Dictionary<string, Func<CustomFunction, FunctionArg, string>>();
    /// <summary>
    /// Counterpart of the description map for the editor handlers. EditValue uses it, and a missing
    /// key makes it open the plain integer editor.
    /// </summary>
    static Dictionary<string, Action<CustomFunction, FunctionArg>> mEditHandlerMap = new Dictionary<string, Action<CustomFunction, FunctionArg>>();
    /// <summary>
    /// 初始化map的内容
    /// </summary>
    public static void Init()
    {
        // Reflection runs against this class only, so a _Desc or _Edit handler is found only if it
        // is declared here.
        Type type = typeof(FunctionArg);
        //取得反射信息
        foreach (var pair in SingletonMonoBehaviour<FunctionModel>.Instance.mArgGameData.FunctionArgTypeConfigMap)
        {
            // The config key doubles as the method-name prefix: a key "Quest" looks up
            // "Quest_Desc" and "Quest_Edit". Config keys with no matching method get no map entry.
            string argType = pair.Key;
            // BindingFlags.Static | NonPublic matches only private or internal static methods. A
            // public handler would be skipped, and two overloads with the same name make GetMethod
            // throw AmbiguousMatchException.
            MethodInfo descMethodInfo = type.GetMethod(argType + "_Desc", BindingFlags.Static |
                                                                          BindingFlags.NonPublic);
            //取得描述函数方法
            if (descMethodInfo != null)
            {
                //取得描述函数
                Func<CustomFunction, FunctionArg, string> descFunc = (Func<CustomFunction, FunctionArg, string>)Delegate.CreateDelegate(typeof(Func<CustomFunction, FunctionArg, string>), descMethodInfo);
                // CreateDelegate throws if the found method does not take (CustomFunction,
                // FunctionArg) and return string. Dictionary.Add throws ArgumentException on a key
                // already present, so running Init a second time without clearing the maps throws
                // here.
                mDescHandlerMap.Add(argType, descFunc);
            }
            // Looks up the edit handler separately from the description handler. A type can
            // therefore have one, both or neither, and each missing side gets its own fallback.
            MethodInfo editMethodInfo = type.GetMethod(argType + "_Edit", BindingFlags.Static |
                                                                          BindingFlags.NonPublic);
            //取得Edit函数方法
            if (editMethodInfo != null)
            {
                //取得Edit函数
                Action<CustomFunction, FunctionArg> editFunc = (Action<CustomFunction, FunctionArg>)Delegate.CreateDelegate(typeof(Action<CustomFunction, FunctionArg>), editMethodInfo);
                // The delegate must match Action<CustomFunction, FunctionArg> exactly. As with the
                // description map, a repeated Init throws on this Add.
                mEditHandlerMap.Add(argType, editFunc);
            }
        }
    }
    /// <summary>
    /// 把FunctionArg变为string描述
    /// </summary>
    /// <param name="customFunction">文本环境中隐式传递的customFunction</param>
    public string ToDesc(CustomFunction customFunction)
    {
        // The description is chosen in this order: nested function, then a registered _Desc
        // handler, then a String-typed config, then Value.ToString().
        string retString;
        //ValueType为function
        if (ValueType == (int)FunctionValueType.Function)
        {
            // A nested function is described by its own ToDesc(false) inside parentheses, so deep
            // nesting yields nested parentheses. A null nested function shows red rich text
            // reading "not selected" (未选择).
            if (Value != null)
                retString = "(" + (Value as CustomFunction).ToDesc(false) + ")";
            else
                retString = "<color=" + "#ff0000" + ">" + "未选择" + "</color>"; ;
            return retString;
        }

        // Dispatch is by ArgType, the argument type name, not by ValueType. Two arguments with the
        // same ValueType can therefore be described quite differently.
        Func<CustomFunction, FunctionArg, string> valueString;
        if (mDescHandlerMap.TryGetValue(ArgType, out valueString))
        {
            // The handler receives the surrounding function as well as this argument.
            // QuestStage_Desc needs it to read a sibling argument.
            retString = valueString(customFunction, this);
        }
        else if (SingletonMonoBehaviour<FunctionModel>.Instance.GetFunctionArgConfig(ArgType).ValueType == (int)FunctionValueType.String)
        {
            // 'as string' gives null when Value holds a non-string, so a boxed int under a
            // String-typed config also shows "无" ("none") rather than its number.
            retString = Value as string;
            if (string.IsNullOrEmpty(retString))
                retString = "无";
        }
        else
        {
            // Last fallback for types with neither a handler nor a String config. Value must be
            // non-null here, because a null Value throws NullReferenceException.
            retString = Value.ToString();
        }
        return retString;
    }

    /// <summary>
    /// 得到改变量的值, 对于Tparam是需要计算的表达式返回一个FunctionReturnData类型数据
    /// </summary>
    public FunctionReturnData GetValue(Context context)
    {
        // The result object comes from FunctionModel.GetReturnData for every non-function case.
        // For a Function argument it is whatever the nested Execute returns.
        FunctionReturnData data;
        // The cast from int gives the switch below its case. An int matching no member falls to
        // the default branch.
        FunctionValueType argType = (FunctionValueType)ValueType;
        //Function类型
        if (argType == FunctionValueType.Function)
            data = (Value as CustomFunction).Execute(context);
        else//其他类型的Arg暂时立即返回
        {
            // Each branch unboxes with an exact cast, so Value must hold exactly that boxed type.
            // A boxed long under Int or a double under Float throws InvalidCastException, unlike
            // the Convert-based properties above.
            switch (argType)
            {
                // Int values go into IntValue. Enum-typed and id-typed arguments also store ints
                // but usually carry other ValueType codes, so they would reach the default branch
                // instead.
                case FunctionValueType.Int:
                    data = SingletonMonoBehaviour<FunctionModel>.Instance.GetReturnData();
                    data.IntValue = (int)Value;
                    break;
                case FunctionValueType.Float:
                    data = SingletonMonoBehaviour<FunctionModel>.Instance.GetReturnData();
                    data.FloatValue = (float)Value;
                    break;
                // Strings are returned through ObjectValue because the result type has no string
                // slot used here. A null string is passed along unchanged.
                case FunctionValueType.String:
                    data = SingletonMonoBehaviour<FunctionModel>.Instance.GetReturnData();
                    data.ObjectValue = (string)Value;
                    break;
                case FunctionValueType.Bool:
                    data = SingletonMonoBehaviour<FunctionModel>.Instance.GetReturnData();
                    data.BoolValue = (bool)Value;
                    break;
                // Any ValueType other than the four scalar kinds and Function returns a result
                // with IntValue 0. The argument's actual Value is not read on this path.
                default:
                    data = SingletonMonoBehaviour<FunctionModel>.Instance.GetReturnData();
                    data.IntValue = 0;
                    break;
            }
        }
        return data;
    }

    #region 所有以_Desc结尾的函数
    /// <summary>
    /// Reads the value through IntValue, so a float stored here is rounded before display. For
    /// example, 4.6f shows as "5".
    /// </summary>
    static string Value_Desc(CustomFunction function, FunctionArg arg)
    {
        return arg.IntValue.ToString();
    }

    static string BoolValue_Desc(CustomFunction function, FunctionArg arg)
    {
        return arg.BoolValue.ToString();
    }

    static string FloatValue_Desc(CustomFunction function, FunctionArg arg)
    {
        return arg.FloatValue.ToString();
    }

    /// <summary>
    /// An empty or null value shows the red placeholder "字符串" ("string"), so an unset string stays
    /// visible in the editor.
    /// </summary>
    static string StringValue_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        if (!string.IsNullOrEmpty(arg.StringValue))
            retStr = arg.StringValue;
        else
            retStr = "<color=" + "#ff0000" + ">" + "字符串" + "</color>";
        return retStr;
    }

    /// <summary>
    /// Integer-coded enum pattern used by many handlers below: cast the stored int to the enum and
    /// use its ToChinese extension. An int with no matching member is still cast and passed on.
    /// </summary>
    static string ChrProperty_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((CharacterPropertyType)arg.IntValue).ToChinese();
    }

    static string DispatchType_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((DispatchType)arg.IntValue).ToChinese();
    }

    static string MartialProperty_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((MartialProperty)arg.IntValue).ToChinese();
    }

    /// <summary>
    /// 派生类型
    /// </summary>
    static string MartialMove_Desc(CustomFunction function, FunctionArg arg)
    {
        // Starts as the red "not selected" text and is replaced only when the value parses and the
        // skill exists.
        string retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        if (!string.IsNullOrEmpty(arg.StringValue))
        {
            // The expected value format is "martialId/moveId", the same string MartialMove_Edit
            // writes. "m1/3" splits into "m1" and 3, and anything with fewer than two parts keeps
            // the placeholder.
            string[] strArray = arg.StringValue.Split('/');
            if (strArray.Length >= 2)
            {
                string martialId = strArray[0];
                // int.Parse throws FormatException if the second part is not a whole number, so a
                // malformed value surfaces as an exception, not the placeholder.
                int moveId = int.Parse(strArray[1]);
                MartialSkillInfo info = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(martialId);
                if (info != null)
                {
                    // The move's name is read from the skill's language data keyed by the move id
                    // as a string, using the "Name" text field.
                    string moveName = info.GetLanguageData()[moveId.ToString()].GetText("Name");
                    // The label is "skillName/moveName", mirroring the stored id pair.
                    retStr = info.GetName() + "/" + moveName;
                }
            }
        }
        return retStr;
    }

    /// <summary>
    /// Same enum-cast pattern as ChrProperty_Desc, here for move properties.
    /// </summary>
    static string MovesProperty_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((MartialMovesProperty)arg.IntValue).ToChinese();
    }

    static string ModifierProperty_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((ModifierArgType)arg.IntValue).ToChinese();
    }

    /// <summary>
    /// Unlike most lookup handlers, an unknown formula falls back to the ArgType name rather than
    /// red placeholder text.
    /// </summary>
    static string Formular_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        string formularID = arg.StringValue;
        // Starts null so that a null id and an unknown id both reach the ArgType fallback.
        Formular formular = null;
        if (formularID != null)
            formular = SingletonMonoBehaviour<FormularModel>.Instance.GetFormular(formularID);
        if (formular != null)
            retStr = formular.Name;
        else
            retStr = arg.ArgType;
        return retStr;
    }

    /// <summary>
    /// Both a null id and an id with no skill info show the ArgType name.
    /// </summary>
    static string MartialID_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        string martialID = arg.StringValue;
        if (martialID != null)
        {
            MartialSkillInfo info = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(martialID);
            if (info != null)
            {
                retStr = info.GetName();
            }
            else
            {
                retStr = arg.ArgType;
            }
        }
        else
        {
            retStr = arg.ArgType;
        }
        return retStr;
    }

    static string MartialType_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((MartialSkillType)arg.IntValue).ToChinese();
    }

    /// <summary>
    /// The id is an int, and the name is resolved through the localization manager from the
    /// building info's NameID.
    /// </summary>
    static string BuildingInfoID_Desc(CustomFunction function, FunctionArg arg)
    {
        BuildingInfo info = SingletonMonoBehaviour<BuildingModel>.Instance.GetBuildingInfoByID(arg.IntValue);
        return Singleton<LocalizationManager>.Instance.GetText(info.NameID);
    }

    /// <summary>
    /// A missing character info gives the ArgType name, matching the Formular and MartialID
    /// handlers.
    /// </summary>
    static string CharacterInfoID_Desc(CustomFunction function, FunctionArg arg)
    {
        var chrInfo = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrInfoByID(arg.StringValue);
        if (chrInfo == null)
            return arg.ArgType;

        return chrInfo.GetName();
    }

    static string ComparisonOperator_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((CompareType)arg.IntValue).ToChinese();
    }
    static string ArithmeticOperator_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((ArithmeticOperator)arg.IntValue).ToChinese();
    }

    static string ItemQuality_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((ItemQuality)arg.IntValue).ToChinese();
    }

    static string EquipmentPosition_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((EquipmentPosition)arg.IntValue).ToChinese();
    }

    /// <summary>
    /// Uses ToString instead of ToChinese, so the label is the enum member's identifier.
    /// </summary>
    static string ItemProperty_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((ItemProperty)arg.IntValue).ToString();
    }

    static string EntityEvent_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((EntityEvent)arg.IntValue).ToChinese();
    }

    /// <summary>
    /// The format puts the name first and the id second. An entity named "X" with ID 12 shows as "X
    /// 12". An unknown id shows the red "not selected" text.
    /// </summary>
    static string CharacterEntity_Desc(CustomFunction function, FunctionArg arg)
    {
        MapEntityData data = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEditorEntityData(arg.StringValue);
        if (data != null)
        {
            string chrName = data.GetName();
            return string.Format("{1} {0}", data.ID, chrName);
        }
        return "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
    }

    /// <summary>
    /// Same lookup and "name id" format as CharacterEntity_Desc, here for item entities.
    /// </summary>
    static string ItemEntity_Desc(CustomFunction function, FunctionArg arg)
    {
        MapEntityData data = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEditorEntityData(arg.StringValue);
        if (data != null)
        {
            string entityName = data.GetName();
            return string.Format("{1} {0}", data.ID, entityName);
        }
        return "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
    }

    /// <summary>
    /// Same lookup and "name id" format as CharacterEntity_Desc, here for environment-object
    /// entities.
    /// </summary>
    static string EnvironmentObjEntity_Desc(CustomFunction function, FunctionArg arg)
    {
        MapEntityData data = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEditorEntityData(arg.StringValue);
        if (data != null)
        {
            string objName = data.GetName();
            return string.Format("{1} {0}", data.ID, objName);
        }
        return "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
    }

    static string EntityType_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((MapEntityType)arg.IntValue).ToChinese();
    }

    /// <summary>
    /// Looks the item up by string id and shows its name, or the red placeholder if it is not
    /// found.
    /// </summary>
    static string ItemInfo_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        ItemInfo info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(arg.StringValue);
        if (info != null)
            retStr = info.GetName();
        else
            retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        return retStr;
    }

    /// <summary>
    /// Item types are keyed by int, and the name comes through localization from the type info's
    /// NameID.
    /// </summary>
    static string ItemType_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        ItemTypeInfo info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemTypeInfo(arg.IntValue);
        if (info != null)
            retStr = Singleton<LocalizationManager>.Instance.GetText(info.NameID);
        else
            retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        return retStr;
    }

    /// <summary>
    /// Skills here are keyed by int, unlike MartialID, which uses a string id, and the name is
    /// localized from NameID.
    /// </summary>
    static string Skill_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        SkillInfo info = SingletonMonoBehaviour<SkillModel>.Instance.GetSkillInfoByID(arg.IntValue);
        if (info != null)
            retStr = Singleton<LocalizationManager>.Instance.GetText(info.NameID);
        else
            retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        return retStr;
    }

    /// <summary>
    /// Quests are keyed by string id. The placeholder covers both an empty and an unknown id.
    /// </summary>
    static string Quest_Desc(CustomFunction function, FunctionArg arg)
    {
        QuestInfo info = SingletonMonoBehaviour<QuestModel>.Instance.GetQuestInfo(arg.StringValue);
        if (info != null)
            return info.GetName();
        return "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
    }

    static string QuestStage_Desc(CustomFunction function, FunctionArg arg)
    {
        // Defaults to the placeholder, which stays when the sibling quest argument does not
        // resolve to a quest.
        string strDesc = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        // Reads the quest id from the argument just before this one in the owning function's
        // ArgList. The stage number means nothing without it.
        QuestInfo questInfo = SingletonMonoBehaviour<QuestModel>.Instance.GetQuestInfo(function.ArgList[arg.ParamIndex - 1].StringValue);
        if (questInfo != null)
        {
            // The stage number always comes first in brackets. Any suffix below is appended to it.
            strDesc = string.Format("[{0}]", arg.IntValue);
            // -1 is the marker for a quest not yet taken and shows "[-1]*未接取*" ("not accepted").
            if (arg.IntValue == -1)
            {
                strDesc += "*未接取*";
            }
            else if (arg.IntValue < questInfo.QuestStages.Count)
            {
                strDesc += questInfo.QuestStages[arg.IntValue].Name;
                if (questInfo.QuestStages[arg.IntValue].MessageList != null)
                {
                    strDesc += "[有剧情]";
                }
            }
        }
        return strDesc;
    }

    static string Map_Desc(CustomFunction function, FunctionArg arg)
    {
        string strDesc = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        if (!string.IsNullOrEmpty(arg.StringValue))
        {
            string mapID = arg.StringValue;

            // The label is "mapID - mapName". The map id is kept in the label next to the resolved
            // name.
            strDesc = mapID + " - " + SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(mapID).GetName();
        }
        return strDesc;
    }

    static string MapRegion_Desc(CustomFunction function, FunctionArg arg)
    {
        string strDesc = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        if (!string.IsNullOrEmpty(arg.StringValue))
        {
            // The value is expected as "mapID/regionID", the same string MapRegion_Edit writes.
            var ids = arg.StringValue.Split('/');
            var mapID = ids[0];
            var regionID = ids[1];

            var mapName = SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(mapID).GetName();
            var regionName = SingletonMonoBehaviour<MapModel>.Instance.GetRegionInfo(mapID, regionID).GetName();

            // Example: value "m1/r2" gives "m1 <map name> / r2 <region name>", so both ids and
            // both names are shown.
            strDesc = mapID + " " + mapName + " / " + regionID + " " + regionName;
        }
        return strDesc;
    }

    /// <summary>
    /// Same lookup and "name id" format as the entity handlers above, written with an explicit null
    /// branch.
    /// </summary>
    static string MapEntityData_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        MapEntityData data = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEditorEntityData(arg.StringValue);
        if (data == null)
        {
            retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        }
        else
        {
            string entityName = data.GetName();
            retStr = string.Format("{1} {0}", data.ID, entityName);
        }
        return retStr;
    }

    /// <summary>
    /// Uses GetEntityInfo rather than GetEditorEntityData, so the string names an entity
    /// definition, not a placed map entity.
    /// </summary>
    static string MapEntityInfo_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        MapEntityInfo info = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEntityInfo(arg.StringValue);
        if (info != null)
        {
            retStr = info.GetName();
        }
        else
        {
            retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        }
        return retStr;
    }

    static string ValueAlterMode_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((ValueAlterMode)arg.IntValue).ToChinese();
    }

    /// <summary>
    /// Shows the trigger's TriggerName, or the placeholder for an unknown or empty trigger id.
    /// </summary>
    static string Trigger_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        Trigger trigger = SingletonMonoBehaviour<TriggerModel>.Instance.GetTrigger(arg.StringValue);
        if (trigger != null)
        {
            retStr = trigger.TriggerName;
        }
        return retStr;
    }

    /// <summary>
    /// The int is a point in game time that TimeModel formats as a date string.
    /// </summary>
    static string TimeNumber_Desc(CustomFunction function, FunctionArg arg)
    {
        return SingletonMonoBehaviour<TimeModel>.Instance.GetChineseDate(arg.IntValue);
    }

    /// <summary>
    /// The int is a duration, formatted with quarters as both the largest and smallest unit.
    /// </summary>
    static string TimeQuarter_Desc(CustomFunction function, FunctionArg arg)
    {
        return SingletonMonoBehaviour<TimeModel>.Instance.GetDurationChineseDate(arg.IntValue, TimeUnit.Quater, TimeUnit.Quater);
    }

    /// <summary>
    /// Formatted the same way as TimeQuarter_Desc. The two types differ only by their registered
    /// names.
    /// </summary>
    static string TimePeriodQuarter_Desc(CustomFunction function, FunctionArg arg)
    {
        return SingletonMonoBehaviour<TimeModel>.Instance.GetDurationChineseDate(arg.IntValue, TimeUnit.Quater, TimeUnit.Quater);
    }

    static string RandomQuest_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        RandomQuestInfo info = SingletonMonoBehaviour<RandomQuestModel>.Instance.GetQuestInfo(arg.StringValue);
        if (info != null)
            retStr = info.Name;
        else
            retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        return retStr;
    }

    static string GeneralInteractionType_Desc(CustomFunction function, FunctionArg arg)
    {
        return SingletonMonoBehaviour<MapInteractionModel>.Instance.GetGeneralInteractionName(arg.IntValue);
    }

    /// <summary>
    /// Uses ToString on the EntityState enum, so the label is the member identifier.
    /// </summary>
    static string MapEntityState_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((EntityState)arg.IntValue).ToString();
    }

    /// <summary>
    /// Describes the nested condition function. Value must hold a CustomFunction, because
    /// FunctionValue is null for anything else.
    /// </summary>
    static string SingleCondition_Desc(CustomFunction function, FunctionArg arg)
    {
        return arg.FunctionValue.ToDesc(false);
    }

    /// <summary>
    /// Family ids are ints resolved through the alliance model, with the name localized from
    /// NameID.
    /// </summary>
    static string Family_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        AllianceInfo info = SingletonMonoBehaviour<AllianceModel>.Instance.GetAllianceInfo(arg.IntValue);
        if (info != null)
            retStr = Singleton<LocalizationManager>.Instance.GetText(info.NameID);
        else
            retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        return retStr;
    }

    static string FamilyRelationLevel_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((AllianceRelationLevel)arg.IntValue).ToChinese();
    }

    /// <summary>
    /// Shows only the stored int, which Text_Edit picks through the localization editor.
    /// </summary>
    static string Text_Desc(CustomFunction function, FunctionArg arg)
    {
        return arg.IntValue.ToString();
    }

    static string TextColor_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        // An empty or null color shows "默认" ("default"), and any other value is shown as-is.
        if (string.IsNullOrEmpty(arg.StringValue))
            retStr = "默认";
        else
            retStr = arg.StringValue;
        return retStr;
    }

    /// <summary>
    /// The int is a variable id, which the trigger model turns into a name.
    /// </summary>
    static string Variable_Desc(CustomFunction function, FunctionArg arg)
    {
        return SingletonMonoBehaviour<TriggerModel>.Instance.GetVariableName(arg.IntValue);
    }

    static string WeiqiKifu_Desc(CustomFunction function, FunctionArg arg)
    {
        // Currently we just show its numerical ID.
        return arg.IntValue.ToString();
    }

    /// <summary>
    /// Modifier ids are strings, and an unknown id shows the red placeholder.
    /// </summary>
    static string ModifierInfoID_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        ModifierInfo info = SingletonMonoBehaviour<ModifierModel>.Instance.GetModifierInfoByID(arg.StringValue);
        if (info != null)
            retStr = info.GetName();
        else
            retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        return retStr;
    }

    /// <summary>
    /// Injury ids are strings, resolved the same way as modifier ids.
    /// </summary>
    static string InjuryID_Desc(CustomFunction function, FunctionArg arg)
    {
        string retStr;
        InjuryInfo info = SingletonMonoBehaviour<InjuryModel>.Instance.GetInjuryInfoByID(arg.StringValue);
        if (info != null)
            retStr = info.GetName();
        else
            retStr = "<color=" + "#ff0000" + ">" + "未选择" + "</color>";
        return retStr;
    }

    /// <summary>
    /// Integer-coded enum label via ToChinese, the same pattern as the other enum handlers.
    /// </summary>
    static string BattleDamageType_Desc(CustomFunction function, FunctionArg arg)
    {
        return ((BattleDamageType)arg.IntValue).ToChinese();
    }
    #endregion

    #region 所有以_Edit结尾的函数
    /// <summary>
    /// 显示当前编辑器，方便修改
    /// </summary>
    public void EditValue(CustomFunction function)
    {
        // A registered _Edit handler wins. Otherwise the integer editor below is opened, whatever
        // the argument's ValueType.
        Action<CustomFunction, FunctionArg> mEditFunc;
        if (mEditHandlerMap.TryGetValue(ArgType, out mEditFunc))
        {
            // The handler opens its own panel and returns at once. The new value arrives later
            // through that handler's callback.
            mEditFunc(function, this);
            return;
        }
        //default    
        Action<int> callback = (value) =>
        {
            // Replaces Value with a boxed int. The broadcast of "UpdateArgInfo" is how listeners
            // learn that this argument changed.
            this.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // OpenUnique receives the current value through IntValue, so a null Value opens the editor
        // at 0.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorInteger, this.IntValue, callback);
    }

    /// <summary>
    /// Enum edit pattern repeated below: open the enum panel with the enum type and the current
    /// int, and store the picked int on callback.
    /// </summary>
    static void ChrProperty_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // The panel gets the enum's Type, so the selectable members come from that enum, and the
        // current int preselects one.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(CharacterPropertyType), arg.IntValue, callback);
    }

    static void BattleDamageType_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(BattleDamageType), arg.IntValue, callback);
    }

    static void DispatchType_Edit(CustomFunction function, FunctionArg arg)
    {
        // Reads the current int before building the callback, then passes it to the panel. The
        // callback names its parameter value1 so it does not clash with this local.
        int value = arg.IntValue;
        Action<int> callback = (value1) =>
        {
            arg.Value = value1;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(DispatchType), value, callback);
    }
    //通过类型进行反射是非常慢的，这里的情况可以直接使用委托提前进行缓存
    static void MartialProperty_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for martial properties.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(MartialProperty), arg.IntValue, callback);
    }

    static void MartialMove_Edit(CustomFunction function, FunctionArg arg)
    {
        // The full skill list from the martial skill model is what the selection panel offers.
        var list = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetAllSkillListMap();
        Action<string, int> callback = (martialID, moveID) =>
        {
            // Writes "martialId/moveId", the exact format MartialMove_Desc splits on '/'.
            arg.Value = martialID + "/" + moveID;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMartialSkill, list, callback);
    }

    static void MovesProperty_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for move properties.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(MartialMovesProperty), arg.IntValue, callback);
    }

    static void MartialType_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for martial skill types.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(MartialSkillType), arg.IntValue, callback);
    }

    //公式
    static void Formular_Edit(CustomFunction function, FunctionArg arg)
    {
        // Stores the picked formula id as a string, which Formular_Desc resolves to a name.
        Action<string> callback = (newValue) =>
        {
            arg.Value = newValue;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Uses Open rather than OpenUnique and passes the current formula id first, then the
        // callback.
        SingletonMonoBehaviour<UIManager>.Instance.Open(PanelEnum.EditorFormularList, arg.StringValue, callback);
    }

    /// <summary>
    /// No FailedDesc_Desc handler exists in this class, so ToDesc describes this type through the
    /// String-config or ToString fallback.
    /// </summary>
    static void FailedDesc_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<string> callback = (newValue) =>
        {
            arg.Value = newValue;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };

        // Opens the plain string editor with the current text.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorString, arg.StringValue, callback);
    }

    static void MartialID_Edit(CustomFunction function, FunctionArg arg)
    {
        // Same skill picker as MartialMove_Edit.
        var list = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetAllSkillListMap();
        Action<string, int> callback = (martialID, moveID) =>
        {
            // Only the skill id is kept and the move id is dropped, which matches MartialID_Desc
            // looking up the skill by that id alone.
            arg.Value = martialID;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMartialSkill, list, callback);
    }

    static void BuildingInfoID_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // The editor offers the BuildingType enum and stores the picked int, which
        // BuildingInfoID_Desc then looks up as a building info id.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(BuildingType), arg.IntValue, callback);
    }

    static void CharacterInfoID_Edit(CustomFunction function, FunctionArg arg)
    {
        var callback = new System.Action<List<string>>((chrInfoIDList) =>
        {
            // Only the first selected id is kept. The callback has no count check, so an empty
            // list throws here.
            arg.Value = chrInfoIDList[0];
            EventDispatcher.Broadcast("UpdateArgInfo");
        });
        
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectCharacterInfo,callback,1);
    }

    static void ModifierInfoID_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<string> callback = (value) =>
        {
            // Stores the chosen modifier id string, which ModifierInfoID_Desc resolves to a name.
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // This panel takes the callback before the current id, the reverse of the order most
        // panels here use.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorModifier, callback, arg.StringValue);
    }

    static void InjuryID_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<string> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same argument order as ModifierInfoID_Edit: callback first, then the current id.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorInjury, callback, arg.StringValue);
    }

    static void Value_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Identical to the default path in EditValue, so registering Value explicitly keeps the
        // same behaviour.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorInteger, arg.IntValue, callback);
    }

    static void BoolValue_Edit(CustomFunction function, FunctionArg arg)
    {
        // The callback stores a boxed bool, which is what GetValue's Bool branch unboxes.
        Action<bool> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorBoolean, arg.BoolValue, callback);
    }

    static void FloatValue_Edit(CustomFunction function, FunctionArg arg)
    {
        // Stores a boxed float, matching GetValue's exact (float) cast.
        Action<float> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorFloat, arg.FloatValue, callback);
    }

    static void StringValue_Edit(CustomFunction function, FunctionArg arg)
    {
        // Stores the string as entered, and an empty string is stored as-is.
        Action<string> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorString, arg.StringValue, callback);
    }

    static void ComparisonOperator_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for comparison operators.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(CompareType), arg.IntValue, callback);
    }

    static void ArithmeticOperator_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for arithmetic operators.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(ArithmeticOperator), arg.IntValue, callback);
    }

    static void EntityEvent_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for entity events.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(EntityEvent), arg.IntValue, callback);
    }

    /// <summary>
    /// An existing value is looked up to pass its LocationID, so the picker opens at that entity's
    /// location. An unknown id or an empty value opens the picker without a location.
    /// </summary>
    static void CharacterEntity_Edit(CustomFunction function, FunctionArg arg)
    {
        // Keeps the first selected id. The panel is opened with the arguments (callback, 1), plus
        // a location id when one is known.
        var callback = new System.Action<List<string>>((valueList) =>
        {
            arg.Value = valueList[0];
            EventDispatcher.Broadcast("UpdateArgInfo");
        });
        // A null or empty value skips the lookup and opens the picker without a location.
        if (arg.StringValue != null && arg.StringValue.Length > 0)
        {
            MapEntityData data = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEditorEntityData(arg.StringValue);
            if (data != null)
                SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntityData, callback, 1, data.LocationID);
            else
                SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntityData, callback, 1);
        }
        else
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntityData, callback, 1);
        }
    }

    static void ItemEntity_Edit(CustomFunction function, FunctionArg arg)
    {
        // Same first-element callback as CharacterEntity_Edit.
        var callback = new System.Action<List<string>>((newValue) =>
        {
            arg.Value = newValue[0];
            EventDispatcher.Broadcast("UpdateArgInfo");
        });
        // A non-empty value is looked up so the picker can open at that entity's LocationID.
        if (arg.StringValue != null && arg.StringValue.Length > 0)
        {
            MapEntityData data = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEditorEntityData(arg.StringValue);
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntityData, callback, 1, data.LocationID);
        }
        else
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntityData, callback, 1);
        }
    }

    static void EnvironmentObjEntity_Edit(CustomFunction function, FunctionArg arg)
    {
        // Same first-element callback as CharacterEntity_Edit.
        var callback = new System.Action<List<string>>((newValue) =>
        {
            arg.Value = newValue[0];
            EventDispatcher.Broadcast("UpdateArgInfo");
        });
        if (arg.StringValue != null && arg.StringValue.Length > 0)
        {
            MapEntityData data = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEditorEntityData(arg.StringValue);
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntityData, callback, 1, data.LocationID);
        }
        else
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntityData, callback, 1);
        }
    }

    static void EntityType_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for map entity types.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(MapEntityType), arg.IntValue, callback);
    }

    static void ItemInfo_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<string> callback = (value) =>
        {
            // Stores the picked item id string, which ItemInfo_Desc resolves by string id.
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        var list = SingletonMonoBehaviour<ItemModel>.Instance.GetClassifiedItemInfoMap(-1);
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectItemInfo, list, callback);
    }

    static void ItemType_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for the ItemType enum. ItemType_Desc shows
        // the stored int through the item model's type info.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(ItemType), arg.IntValue, callback);
    }

    static void ItemQuality_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for item quality.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(ItemQuality), arg.IntValue, callback);
    }

    static void EquipmentPosition_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for equipment positions.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(EquipmentPosition), arg.IntValue, callback);
    }

    static void ItemProperty_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for item properties.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(ItemProperty), arg.IntValue, callback);
    }

    static void Skill_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };

        // The panel lists the SkillType enum, and the picked int is what Skill_Desc looks up in
        // the skill model.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(SkillType), arg.IntValue, callback);
    }

    static void Quest_Edit(CustomFunction function, FunctionArg arg)
    {

        Action<string> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Passes the current quest id so the quest picker can start from it.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectQuest, arg.StringValue, callback);
    }

    static void QuestStage_Edit(CustomFunction function, FunctionArg arg)
    {
        // The stage picker needs the quest, which comes from the preceding argument. The quest
        // argument therefore has to be set before its stage can be edited.
        QuestInfo questInfo = SingletonMonoBehaviour<QuestModel>.Instance.GetQuestInfo(function.ArgList[arg.ParamIndex - 1].StringValue);
        // An unresolved quest opens no panel, so the edit request does nothing and Value keeps its
        // old stage.
        if (questInfo != null)
        {
            Action<int> callback = (value) =>
            {
                arg.Value = value;
                EventDispatcher.Broadcast("UpdateArgInfo");
            };
            // The panel gets the QuestInfo and the current stage int, and the callback stores the
            // picked stage as an int.
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectQuestStage, questInfo, arg.IntValue, callback);
        }
    }

    static void Map_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<string> callback = (selectedMapID) =>
        {
            arg.Value = selectedMapID;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Only the callback is passed, so the picker does not receive the current map id.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMap, callback);
    }

    static void MapRegion_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<string, string> callback = (selectedMapID, selectedRegionID) =>
        {
            // Writes "mapID/regionID", the format MapRegion_Desc splits on '/'.
            arg.Value = selectedMapID + "/" + selectedRegionID;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // An empty value splits into a single empty element, so it takes the fallback branch
        // below.
        var valueList = arg.StringValue.Split('/');
        string mapID = null, regionID = null;
        if (valueList.Length >= 2)
        {
            mapID = valueList[0];
            regionID = valueList[1];
        }
        else
        {
            // Fallback seed: the first map in the enumeration order of GetAllMapDatas, with that
            // map's StartRegionID. If there are no maps, both ids stay null.
            foreach (var pair in SingletonMonoBehaviour<MapModel>.Instance.GetAllMapDatas())
            {
                mapID = pair.Key;
                regionID = pair.Value.StartRegionID;
                // Stops after one entry because only a starting selection is needed.
                break;
            }
        }

        // The region picker opens at the chosen map and region, and only the callback changes
        // Value.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectAllRegion, mapID, regionID, callback);
    }

    static void MapEntityData_Edit(CustomFunction function, FunctionArg arg)
    {
        // Keeps the first selected id. It has no count check, unlike MapEntityInfo_Edit's
        // callback.
        Action<List<string>> callback = (newValue) =>
        {
            arg.Value = newValue[0];
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        if (arg.StringValue != null && arg.StringValue.Length > 0)
        {
            // Looked up only to pass a starting LocationID. An unknown id opens the picker without
            // a location.
            MapEntityData data = SingletonMonoBehaviour<MapEntityModel>.Instance.GetEditorEntityData(arg.StringValue);
            if (data != null)
                SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntityData, callback, 1, data.LocationID);
            else
                SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntityData, callback, 1);
        }
        else
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntityData, callback, 1);
        }
    }

    static void MapEntityInfo_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<List<string>> callback = (entityIDList) =>
        {
            // An empty selection leaves Value unchanged and sends no broadcast.
            if (entityIDList.Count > 0)
            {
                arg.Value = entityIDList[0];
                EventDispatcher.Broadcast("UpdateArgInfo");
            }
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMapEntity, callback, 1);
    }

    static void MapFlag_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<string> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // The picker lists the map model's AllMapFlags. There is no MapFlag_Desc here, so the
        // description comes from ToDesc's fallbacks.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectString, SingletonMonoBehaviour<MapModel>.Instance.mGameData.AllMapFlags, callback);
    }

    static void GeneralInteractionType_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Enum panel over GeneralInteractionType. GeneralInteractionType_Desc names the stored int
        // through MapInteractionModel rather than ToChinese.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(GeneralInteractionType), arg.IntValue, callback);
    }

    static void MapEntityState_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for entity states.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(EntityState), arg.IntValue, callback);
    }

    static void ValueAlterMode_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for value-alter modes.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(ValueAlterMode), arg.IntValue, callback);
    }

    static void Trigger_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<string> callback = (newValue) =>
        {
            arg.Value = newValue;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        string oldTriggerID = arg.StringValue;
        // Passes the current trigger id so the trigger picker starts from it.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectTrigger, oldTriggerID, callback);
    }

    static void TimeNumber_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // The time editor receives and returns the time as an int, which TimeNumber_Desc formats
        // as a date.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorTime, arg.IntValue, callback);
    }

    static void TimeQuarter_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // The time-period editor gets the quarter unit as an int, matching the quarter units
        // TimeQuarter_Desc uses to format the value.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorTimePeriod, arg.IntValue, callback, (int)TimeUnit.Quater);
    }

    static void TimePeriodQuarter_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same editor and unit as TimeQuarter_Edit.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorTimePeriod, arg.IntValue, callback, (int)TimeUnit.Quater);
    }
    static void Text_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (newValue) =>
        {
            arg.Value = newValue;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        int clsID = 27;
        // The localization editor opens at the StartIndex of the class config with that id, and
        // the picked int is what Text_Desc shows.
        int startIndex = Singleton<LocalizationManager>.Instance.GetClassConfigByID(clsID).StartIndex;
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLocalization, startIndex, callback);
    }
    static void RandomQuest_Edit(CustomFunction function, FunctionArg arg)
    {

        Action<string> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Passes the current random-quest id so the picker starts from it.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectRandomQuest, arg.StringValue, callback);
    }
    static void SingleCondition_Edit(CustomFunction function, FunctionArg arg)
    {

    }
    static void Family_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (familyID) =>
        {
            // Only positive ids are stored. A 0 or negative result leaves Value unchanged and
            // sends no broadcast.
            if (familyID > 0)
            {
                arg.Value = familyID;
                EventDispatcher.Broadcast("UpdateArgInfo");
            }
        };
        // The alliance picker is seeded with the current family id.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectAlliance, arg.IntValue, callback);
    }

    static void FamilyRelationLevel_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Same enum-panel pattern as ChrProperty_Edit, for alliance relation levels.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorEnum, typeof(AllianceRelationLevel), arg.IntValue, callback);
    }

    static void TextColor_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<string> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Passes the current color string, and an empty value means "default" in TextColor_Desc.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectColor, arg.StringValue, callback);
    }
    static void Variable_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Uses Open rather than OpenUnique, with the callback before the current variable id.
        SingletonMonoBehaviour<UIManager>.Instance.Open(PanelEnum.SelectTriggerVariable, callback, arg.IntValue);
    }

    static void WeiqiKifu_Edit(CustomFunction function, FunctionArg arg)
    {
        Action<int> callback = (value) =>
        {
            arg.Value = value;
            EventDispatcher.Broadcast("UpdateArgInfo");
        };
        // Only the callback is passed, so the Weiqi editor does not receive the current id, and
        // the picked int replaces Value.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorWeiqi, callback);
    }
    #endregion
}
