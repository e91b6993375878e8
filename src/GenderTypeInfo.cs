/// <summary>
/// The texts of a gender (GenderType): the word for a person of it.
/// </summary>
public class GenderTypeInfo
{
    public int NameID;
    public int PersonID;
}
