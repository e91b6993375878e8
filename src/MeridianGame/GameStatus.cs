namespace MeridianGame
{
    /// <summary>
    /// The duel's phases: input is read only in WaitForOperation.
    /// </summary>
    public enum GameStatus
    {
        NotStart = 0,
        Start = 1,
        WaitForOperation = 2,
        TurnChange = 3,
        GameEnd = 4,
    }
}
