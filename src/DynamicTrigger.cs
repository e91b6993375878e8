using System.Collections.Generic;

/// <summary>
/// A copy of a trigger's events registered at run time (e.g. by a random quest), saved with the
/// user data; the trigger's conditions and actions run when one of its events matches.
/// </summary>
public class DynamicTrigger
{
    public int ID;
    public string TriggerID;
    public List<CustomFunction> mEvents;
    public List<string> mRegistedEventKey;
}
