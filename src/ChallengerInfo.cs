/// <summary>
/// A kind of challenger: the map entity it comes as and its nation's name.
/// </summary>
public class ChallengerInfo
{
    public string EntityInfoID;
    public int NationNameID;
}
