namespace MeridianGame
{
    /// <summary>
    /// A tile's rotation in clockwise quarter turns.
    /// </summary>
    public enum NodeAngle
    {
        Identity = 0,
        CW_90 = 1,
        CW_180 = 2,
        CW_270 = 3,
    }
}
