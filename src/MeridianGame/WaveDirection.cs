/*
 * Four directions a wave can travel, numbered 0 to 3.
 */
namespace MeridianGame
{
    public enum WaveDirection
    {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3,
    }
}
