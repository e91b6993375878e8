using System.Collections.Generic;

/// <summary>
/// One clinic: its patients and doctors with their treatment status.
/// </summary>
public class ClinicData
{
    public int ID;
    public Dictionary<int, TreatmentStatus> PatientDataMap;
    public Dictionary<int, TreatmentStatus> DoctorDataMap;
}

public class ClinicGameData
{
    /// <summary>
    /// Item info IDs of the medicines that treat injuries.
    /// </summary>
    public List<string> MedicineID;
}

public class ClinicUserData
{
    public Dictionary<int, ClinicData> ClinicDataMap;
}
