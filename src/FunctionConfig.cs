/*
 * Plain data holders, keyed by string in two maps, that describe callable functions (description,
 * return type, parameters, variable-argument flag) and per-argument-type value settings.
 */
using System.Collections.Generic;
public class FunctionArgTypeConfig
{
    public int ValueType;
    public bool CanEditValue;
}
public class FunctionConfig
{
    public string Desc;
    public string ReturnType;
    public List<FunctionParamConfig> ParamList;
    public bool VariableArgs;
}
public class FunctionGameData
{
    public Dictionary<string, FunctionConfig> FunctionConfigMap;
}
public class FunctionArgGameData
{
    public Dictionary<string, FunctionArgTypeConfig> FunctionArgTypeConfigMap;
}
