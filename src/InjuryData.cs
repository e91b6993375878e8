/// <summary>
/// An injury a character has: how bad it is and how far its treatment is (InjuryStatus).
/// </summary>
public class InjuryData
{
    public string ID;
    public int Value;
    public int Status;
}
