/// <summary>
/// Crop stages where NotEnoughTime aliases StopGrowing (4), so Count, which follows it, is 5.
/// </summary>
public enum CropState
{
    WaitSeeding = 0,

    Seeding,

    Growing,

    Riped,

    StopGrowing,

    NotEnoughTime = StopGrowing,

    Count
}
