/*
 * Keeps a doctor roster and a patient roster for each clinic, keyed by building ID, loads them per
 * save slot and writes them back on SaveGame. Init registers the model with BuildingModel under
 * the Clinic building type and subscribes to the load and save events, so the rosters exist only
 * after LoadUserData has run. AddBuilding creates a clinic's empty rosters. Scheduling puts a
 * member in a roster as Idle, hands the dispatch to CharacterModel and broadcasts a building
 * refresh, and unscheduling or destroying the building undoes that. NeedMedicine checks the game
 * data's medicine list against the inventory and the patients' injuries.
 */
using System.Collections.Generic;

/// <summary>
/// Runs the clinics: injured members lie there as patients and members are scheduled as doctors.
/// </summary>
public class ClinicModel : ModelBase<ClinicModel>, IBuildingModel
{
    private ILogService mLogService;
    public ClinicGameData mGameData;
    public ClinicUserData mUserData;

    public void Init(ILogService logService)
    {
        base.Init();
        mLogService = logService;
        mName = "Clinic";
        BuildingModel.Instance.AddModel((int)BuildingType.Clinic, this);
        EventDispatcher.AddListener<int>("SaveGame", Save);
        EventDispatcher.AddListener("LoadGameData", LoadGameData);
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
    }

    public void LoadGameData()
    {
        // DataManager.Load returns null for a missing file, and here that failure is only logged.
        mGameData = DataManager.Instance.Load<ClinicGameData>(mName, DataType.Game);
        if (mGameData == null)
        {
            mLogService.LogError(mName + "Model 游戏数据加载失败");
        }
    }

    public void LoadUserData(int index)
    {
        mUserData = DataManager.Instance.Load<ClinicUserData>(mName, DataType.User, index);
        if (mUserData == null)
        {
            // A save slot without a clinic file starts with an empty map, so lookups find no
            // clinic instead of reaching a null map.
            mUserData = new ClinicUserData { ClinicDataMap = new Dictionary<int, ClinicData>() };
        }
    }

    public void Save(int index)
    {
        DataManager.Instance.Save(mName, mUserData, DataType.User, index);
    }

    /// <summary>
    /// True when a patient has an untreated injury and the inventory holds no medicine.
    /// </summary>
    public bool NeedMedicine
    {
        get
        {
            // Any medicine in stock ends the check at once with false, before any patient is
            // looked at.
            foreach (string medicineID in mGameData.MedicineID)
            {
                if (ItemModel.Instance.GetInventoryItemAmount(medicineID) > 0)
                {
                    return false;
                }
            }
            // Returns true at the first injury of any patient whose status is not Treated. For
            // example, with no medicine in stock and one patient holding one untreated injury, the
            // result is true.
            foreach (var clinic in mUserData.ClinicDataMap)
            {
                foreach (var patient in clinic.Value.PatientDataMap)
                {
                    foreach (var injury in CharacterModel.Instance.GetChrByID(patient.Key).InjuryMap)
                    {
                        if (injury.Value.Status != (int)InjuryStatus.Treated)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }

    public ClinicData GetClinicData(int buildingID)
    {
        ClinicData data;
        // TryGetValue leaves data null for a building with no clinic entry, so the callers below
        // that use the result need AddBuilding to have run for that ID.
        mUserData.ClinicDataMap.TryGetValue(buildingID, out data);
        return data;
    }

    public void ScheduleDoctor(int buildingID, int chrID)
    {
        // The indexer overwrites an existing entry, so scheduling the same doctor twice keeps a
        // single entry.
        GetClinicData(buildingID).DoctorDataMap[chrID] = TreatmentStatus.Idle;
        CharacterModel.Instance.ScheduleChr(chrID, (int)DispatchType.MedicalCare, buildingID);
        EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
    }

    public void SchedulePatient(int buildingID, int chrID)
    {
        GetClinicData(buildingID).PatientDataMap[chrID] = TreatmentStatus.Idle;
        CharacterModel.Instance.ScheduleChr(chrID, (int)DispatchType.Lying, buildingID);
        EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
    }

    public void UnScheduleChr(int buildingID, int chrID)
    {
        ClinicData data = GetClinicData(buildingID);
        // The single | makes both Remove calls run, so the member leaves both rosters.
        // CharacterModel is told only when one of them held the member, and a member in neither
        // causes nothing.
        if (data.DoctorDataMap.Remove(chrID) | data.PatientDataMap.Remove(chrID))
        {
            CharacterModel.Instance.UnScheduleChr(chrID);
            EventDispatcher.Broadcast("Building.UpdateBuildingItem", buildingID);
        }
    }

    public void AddBuilding(int buildingID)
    {
        mUserData.ClinicDataMap[buildingID] = new ClinicData
        {
            ID = buildingID,
            PatientDataMap = new Dictionary<int, TreatmentStatus>(),
            DoctorDataMap = new Dictionary<int, TreatmentStatus>(),
        };
    }

    public void OnBuildingDestroyed(int buildingID)
    {
        ClinicData data = GetClinicData(buildingID);
        // The keys are copied into a pooled list first because UnScheduleChr removes entries from
        // the dictionaries being read, and the using block returns the list to the pool.
        using (ListPool<int>.Block(out List<int> chrList))
        {
            chrList.AddRange(data.DoctorDataMap.Keys);
            chrList.AddRange(data.PatientDataMap.Keys);
            foreach (int chrID in chrList)
            {
                UnScheduleChr(buildingID, chrID);
            }
        }
    }

    public int GetChrCount(int buildingID)
    {
        ClinicData data = GetClinicData(buildingID);
        return data.DoctorDataMap.Count + data.PatientDataMap.Count;
    }

    public string GetDispatchName(int buildingID, int chrID)
    {
        // The name depends only on the member's current dispatch in SchoolModel's work data, not
        // on the building.
        return CharacterModel.Instance.GetDispatchNameByType((int)SchoolModel.Instance.GetWorkData(chrID).Dispatch);
    }

    public void OnDiscipleQuitSchool(int buildingID, int chrID)
    {
        UnScheduleChr(buildingID, chrID);
    }

    public bool IsWorking(int buildingID)
    {
        // A clinic counts as working while it has at least one doctor, however many patients it
        // has.
        return GetClinicData(buildingID).DoctorDataMap.Count > 0;
    }
}
