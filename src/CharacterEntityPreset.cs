using System.Collections.Generic;

/// <summary>
/// What a generated character of a kind (bounty target, alliance member ...) gets: each listed
/// stat is drawn between the pair's two values.
/// </summary>
public class CharacterEntityPreset
{
    public Dictionary<CharacterPropertyType, int[]> Properties;
}
