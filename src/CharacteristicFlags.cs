/// <summary>
/// Character traits with display descriptions; the values 1, 2 and 4 each take a separate bit.
/// </summary>
public enum CharacteristicFlags
{
    [System.ComponentModel.Description("好胜")]
    Emulative = 1,

    [System.ComponentModel.Description("善妒")]
    Envy = 2,

    [System.ComponentModel.Description("喜怒无常")]
    Moodiness = 4
}
