/// <summary>
/// A character's gender as it is shown; Costume is one dressed as the other gender.
/// </summary>
public enum Gender
{
    Male = 0,
    Female = 1,
    NonHuman = 2,
    Eunuch = 3,
    Costume = 4,
}
