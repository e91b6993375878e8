/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum TreatmentStatus
{
    /// <summary>
    /// Stored by number: Idle 0, Treat 1, Count 2.
    /// </summary>
    Idle,
    Treat,
    
    Count
}
