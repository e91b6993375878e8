/// <summary>
/// A gender (GenderType) and its texts: the pronoun and the word for a person of it.
/// </summary>
public class GenderTypeInfo
{
    public int ID;
    public int NameID;
    public int PersonID;
}
