/// <summary>
/// Loaded tip table whose array index is the tip type.
/// </summary>
public class TipsGameData
{
    public TipInfo[] TipInfos;

    public TipsGameData()
    {
    }
}
