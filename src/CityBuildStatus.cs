/// <summary>
/// Build states where Prepare and Done alias Building (0) and Finished (1); Count is 2.
/// </summary>
public enum CityBuildStatus
{
    Building = 0,

    Finished,

    Count,

    Prepare = Building,
    Done = Finished,
}
