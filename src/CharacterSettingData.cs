/// <summary>
/// Pairs a character setting type with an index to identify one setting entry.
/// </summary>
public struct CharacterSettingData
{
    public ChrSettingType type;
    public int index;
}
