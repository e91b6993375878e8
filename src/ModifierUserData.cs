/*
 * Applied modifiers keyed by their integer ID, with CurModifierID kept alongside.
 */
using System.Collections.Generic;

public class ModifierUserData
{
    public Dictionary<int, Modifier> ModifierMap;
    public int CurModifierID;
}
