using System.Collections.Generic;

public class TriggerGameData
{
    /// <summary>
    /// Names of the trigger variables, keyed by variable ID.
    /// </summary>
    public Dictionary<string, string> DefinedVariableMap;
}
