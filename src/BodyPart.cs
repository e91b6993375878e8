/// <summary>
/// Plain data for one body part, with no behaviour of its own.
/// </summary>
public class BodyPart
{
    public int ID;
    public int TextID;
    public int AnimType;
    public float DamageFactor;
    public bool DangerPart;
}
