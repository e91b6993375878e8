using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One scripted function: its type (a CustomFunctionType name, configured in FunctionModel's game
/// data) and its arguments, each a value or a nested function. Triggers, formulas and effects are
/// built from these.
/// </summary>
public class CustomFunction : IFormularIDCheck, IModifierIDCheck
{
    public string FuncType;
    public List<FunctionArg> ArgList;

    public FunctionArg GetArg(int index)
    {
        return ArgList[index];
    }

    /// <summary>
    /// Builds the argument list from the function's configuration, each argument holding its
    /// kind's empty value.
    /// </summary>
    public void InitArgs()
    {
        ArgList = new List<FunctionArg>();
        FunctionConfig config = FunctionModel.Instance.GetFunctionConfig(FuncType);
        if (config == null || config.ParamList == null)
        {
            return;
        }
        for (int i = 0; i < config.ParamList.Count; i++)
        {
            ArgList.Add(FunctionModel.Instance.CreateArg(config.ParamList[i].ArgType, i));
        }
    }

    public FunctionReturnData Execute(Context context)
    {
        return FunctionModel.Instance.Execute(this, context);
    }

    /// <summary>
    /// The text shown in the script editor: the configured Desc with {0}, {1} ... replaced by the
    /// arguments (extra arguments of a variable-argument function are appended). withName puts the
    /// function's caption in front.
    /// </summary>
    public string ToDesc(bool withName)
    {
        FunctionConfig config = FunctionModel.Instance.GetFunctionConfig(FuncType);
        int count = ArgList == null ? 0 : ArgList.Count;
        string[] args = new string[count];
        for (int i = 0; i < count; i++)
        {
            args[i] = ArgList[i].ToDesc(this);
        }
        string desc = config == null || string.IsNullOrEmpty(config.Desc) ? FuncType : config.Desc;
        StringBuilder sb = new StringBuilder();
        if (withName || config == null || string.IsNullOrEmpty(config.Desc))
        {
            Enum.TryParse(FuncType, out CustomFunctionType type);
            sb.Append(type.ToString() == FuncType ? type.ToChinese() : FuncType);
            sb.Append(": ");
        }
        if (config != null && !string.IsNullOrEmpty(config.Desc))
        {
            int fixedCount = config.ParamList == null ? 0 : Math.Min(config.ParamList.Count, count);
            object[] formatArgs = new object[Math.Max(fixedCount, 1)];
            for (int i = 0; i < formatArgs.Length; i++)
            {
                formatArgs[i] = i < fixedCount ? args[i] : string.Empty;
            }
            sb.Append(string.Format(desc, formatArgs));
            if (config.VariableArgs && count > fixedCount)
            {
                sb.Append(" (");
                sb.Append(string.Join(", ", args, fixedCount, count - fixedCount));
                sb.Append(")");
            }
        }
        else
        {
            sb.Append(string.Join(", ", args));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Shows the failed-condition text of this function (its FailedDesc argument, a key of the
    /// trigger's texts) in a prompt. Nothing is shown when the function has none.
    /// </summary>
    public void ShowFailedDesc(LanguageData languageData)
    {
        if (ArgList == null)
        {
            return;
        }
        foreach (var arg in ArgList)
        {
            if (arg.ArgType == "FailedDesc" && !string.IsNullOrEmpty(arg.StringValue))
            {
                string text = languageData != null ? languageData.GetText(arg.StringValue) : null;
                if (string.IsNullOrEmpty(text))
                {
                    text = arg.StringValue;
                }
                EventDispatcher.Broadcast<string, string, Action, bool>("Prompt.ShowPrompt", string.Empty, text, null, false);
                return;
            }
        }
    }

    public bool UpdateFormualrID(string oldID, string newID)
    {
        return ReplaceArg("Formular", oldID, newID);
    }

    public bool UpdateModifierID(string oldID, string newID)
    {
        return ReplaceArg("ModifierInfoID", oldID, newID);
    }

    /// <summary>
    /// Rewrites every argument of the kind, nested functions included, that holds oldID.
    /// </summary>
    private bool ReplaceArg(string argType, string oldID, string newID)
    {
        bool changed = false;
        if (ArgList == null)
        {
            return false;
        }
        foreach (var arg in ArgList)
        {
            if (arg.FunctionValue != null)
            {
                changed |= arg.FunctionValue.ReplaceArg(argType, oldID, newID);
            }
            else if (arg.ArgType == argType && arg.Value is string value && value == oldID)
            {
                arg.Value = newID;
                changed = true;
            }
        }
        return changed;
    }
}
