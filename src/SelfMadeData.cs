using System.Collections.Generic;

/// <summary>
/// What the school itself made of an item: a forged weapon's name, description and ores, or the
/// character a head was taken from.
/// </summary>
public class SelfMadeData
{
    public SelfMadeType Type;
    public string CustomName;
    public string CustomDesc;
    public List<string> OreInfoList;
    public int PartOfChrID;
}
