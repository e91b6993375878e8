/// <summary>
/// The crop stages the farm panel names; the values are those of CropState.
/// </summary>
public enum CropStatus
{
    Grow = CropState.WaitSeeding,
    Bud = CropState.Growing,
}
