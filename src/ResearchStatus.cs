/// <summary>
///  研究状态
/// </summary>
public enum ResearchStatus
{
    /// <summary>
    /// Locked is 0, so an unset status reads as locked.
    /// </summary>
    Locked,
    Unlocked,
    OnDeveloping,
    Completed
}
