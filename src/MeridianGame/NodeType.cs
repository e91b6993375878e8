namespace MeridianGame
{
    /// <summary>
    /// Tile kinds of the grid; Empty tiles get no object.
    /// </summary>
    public enum NodeType
    {
        Empty = 0,
        Core = 1,
        Cross = 2,
        Bar = 3,
        Turn = 4,
        Rotate = 5,
        Handler = 6,
    }
}
