/*
 * Game data mapping each ModifierState to its ModifierStateInfo record.
 */
using System.Collections.Generic;

public class ModifierGameData
{
    public Dictionary<ModifierState, ModifierStateInfo> ModifierStateInfoMap;
}
