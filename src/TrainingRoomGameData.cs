/// <summary>
/// Per-room configuration data holding scale and chance arrays.
/// </summary>
public class TrainingRoomGameData
{
    public int ID;
    public int[] PracticeScale;
    public float[] ZouhuoChance;
}
