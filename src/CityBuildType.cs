/// <summary>
/// The building info IDs (BuildingType values) that auto work looks for.
/// </summary>
public enum CityBuildType
{
    Farm = (int)BuildingType.Farm,
    Stope = (int)BuildingType.Stope,
    ClassRoom = (int)BuildingType.ClassRoom,
    Dojo = (int)BuildingType.TrainingRoom,
    Alchemy = (int)BuildingType.Dispensary,
    Laboratory = (int)BuildingType.MainHall,
    Kitchen = (int)BuildingType.Kitchen,
    Clinic = (int)BuildingType.Clinic,
    Fort = (int)BuildingType.Forest,
    Workshop = (int)BuildingType.TailorRoom,
    Smithy = (int)BuildingType.HandworkRoom,
    Forge = (int)BuildingType.Workshop,
}
