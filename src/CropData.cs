/// <summary>
/// The crop standing on one field.
/// </summary>
public class CropData
{
    public int CropType;
    public int ChrID;
    /// <summary>
    /// A CropState value.
    /// </summary>
    public int Status;
    public int Harvest;
    public float GrowedTime;
    /// <summary>
    /// Work done, one slot per CropState.
    /// </summary>
    public float[] WorkProgress;
    public int EventType;
    public bool Wilt;
    public int NextRandomEventCheckTime;

    public void UpdateWorkProgress(float deltaTime)
    {
        WorkProgress[Status] += deltaTime;
    }
}
