using System.Collections.Generic;

/// <summary>
/// What beating a challenger of one level gives: one of the bonus items and prestige.
/// </summary>
public class ChallengeLevelInfo
{
    public Dictionary<string, int> BonusItemMap;
    public int BonusPrestige;
}
