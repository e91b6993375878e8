/*
 * Plain holder of trigger switch flags, integer variables, dynamic triggers by ID, and a counter.
 */
using System.Collections.Generic;

public class TriggerUserData
{
    public Dictionary<string, bool> TriggerSwitchMap;
    public Dictionary<int, int> VariableMap;
    public Dictionary<int, DynamicTrigger> DynamicTriggerMap;
    public int NextDynamicTriggerID;
}
