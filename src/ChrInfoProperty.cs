/// <summary>
/// Holds only Count, which is set explicitly to zero.
/// </summary>
public enum ChrInfoProperty
{
    Count = 0,
}
