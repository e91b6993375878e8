namespace MeridianGame
{
    /// <summary>
    /// The two sides of the duel; turns alternate as 1 - value.
    /// </summary>
    public enum Player
    {
        Home = 0,
        Away = 1,
    }
}
