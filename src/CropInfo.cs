/// <summary>
/// One crop of the farm's product table; its index in the table is its ID.
/// </summary>
public class CropInfo
{
    public int ID;
    /// <summary>
    /// Seasons in which the crop can be planted and grows.
    /// </summary>
    public int[] seasons;
    public string SeedID;
    public string ItemInfoID;
    public int Harvest;
    public float GrowTime;
}
