using System.Collections.Generic;

/// <summary>
/// One mine: its workers and their jobs (prospecting or an ore), the depth prospected and the ore
/// found. WorkerMap maps a worker to the key of their job in JobDataMap.
/// </summary>
public class StopeData
{
    public int ID;
    public int Floor;
    public float ProspectProgress;
    public Dictionary<int, string> WorkerMap;
    public Dictionary<string, StopeJobData> JobDataMap;
    /// <summary>
    /// Ore mined but not yet a whole item, by job.
    /// </summary>
    public Dictionary<string, float> GainMap;

    public int GetProspectorCount()
    {
        return JobDataMap[StopeModel.ProspectID].Workers.Count;
    }

    public int GetMinerCount()
    {
        return WorkerMap.Count - GetProspectorCount();
    }

    /// <summary>
    /// Moves a worker to another job unless that job is full.
    /// </summary>
    public void ChangeJob(int chrID, string jobID)
    {
        StopeJobData jobData = JobDataMap[jobID];
        if (jobData.Workers.Count >= jobData.Threshold)
        {
            return;
        }
        string oldJob;
        if (WorkerMap.TryGetValue(chrID, out oldJob))
        {
            JobDataMap[oldJob].Workers.Remove(chrID);
        }
        WorkerMap[chrID] = jobID;
        jobData.Workers.Add(chrID);
        EventDispatcher.Broadcast("Stope.UpdateWorkerInfo", ID, chrID);
    }
}

public class StopeProductInfo
{
    public string[] ItemInfoIDTable;
    /// <summary>
    /// Work for one ore, and how many can work a vein.
    /// </summary>
    public float WorkLoad;
    public int Threshold;
    /// <summary>
    /// Ore found in a vein of this table when it is discovered.
    /// </summary>
    public int Stock;
}

public class StopeGameData
{
    public StopeProductInfo[] ProductTable;
    /// <summary>
    /// The jobs that auto work may choose: 0 is prospecting, then ore item IDs.
    /// </summary>
    public string[] OperationList;
    public string CoalInfoID;
    /// <summary>
    /// Work to prospect one floor.
    /// </summary>
    public float ProspectWorkLoad;
    public int ProspectThreshold;
}

public class StopeUserData
{
    public bool AutoSchedule;
    public List<int> AutoOperationList;
    public Dictionary<int, StopeData> StopeDataMap;
}
