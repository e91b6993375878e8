using System.Collections.Generic;

/// <summary>
/// One exit of a region: the direction (0-7, 7 - d is the reverse) and the region it leads to. An
/// exit shows only while its ShowFlag is set (if it has one) and its HiddenFlag is not.
/// </summary>
public class ExitInfo
{
    public int Direction;
    public string LocationID;
    public string RegionID;
    public string TriggerID;
    public string ShowFlag;
    public string HiddenFlag;

    public bool IsAcitve(Dictionary<string, bool> flags)
    {
        if (!string.IsNullOrEmpty(ShowFlag) && (flags == null || !flags.ContainsKey(ShowFlag)))
            return false;
        return string.IsNullOrEmpty(HiddenFlag) || flags == null || !flags.ContainsKey(HiddenFlag);
    }
}
