/// <summary>
/// Saved state holding the school's single running criminal value total.
/// </summary>
public class CriminalUserData
{
    public int CriminalValue;
}
