/// <summary>
/// A dead character's body: whose it was and whether its head was taken.
/// </summary>
public class CorpseData
{
    public int ID;
    public int ChrID;
    public string ChrName;
    public bool Decapitated;

    public string GetName()
    {
        return ChrName + (Decapitated ? "的无头尸体" : "的尸体");
    }
}
