/*
 * The objects of one save, keyed by ID, and the next ID that GenerateEnvObjData hands out.
 */
using System.Collections.Generic;

public class EnvironmentObjUserData
{
    public Dictionary<int, EnvironmentObjData> EnvObjDataMap = new Dictionary<int, EnvironmentObjData>();
    public int NextID;
}
