/// <summary>
/// One applied status effect (an instance of a ModifierInfo), pooled by ModifierModel.
/// </summary>
public class Modifier
{
    public int ID;
    public string InfoID;
    public int CasterChrID;
    public int TargetChrID;
    public string MartialID;
    public int MovesID;
    public int StartTurn;
    public int Duration;
    public int Stack;
    public int CacheValue;

    public void Reset()
    {
        ID = 0;
        InfoID = null;
        CasterChrID = 0;
        TargetChrID = 0;
        MartialID = null;
        MovesID = 0;
        StartTurn = 0;
        Duration = 0;
        Stack = 0;
        CacheValue = 0;
    }
}
