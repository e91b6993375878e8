using System.Collections.Generic;

/// <summary>
/// One quiet room: the member meditating in it (-1 for none), the martial skill they break
/// through and their progress toward the chokepoint.
/// </summary>
public class QuietroomData
{
    public int ID;
    public int ChrID;
    public string MartialID;
    public int ChokepointLevel;
    public float Progress;
}

public class QuietroomUserData
{
    public Dictionary<int, QuietroomData> QuietroomDataMap;
}
