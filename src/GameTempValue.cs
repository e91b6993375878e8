/// <summary>
/// Counters that lock hot keys while a panel holds them; a key works only while its counter is 0.
/// </summary>
public static class GameTempValue
{
    public static int MapMoveHotKeyLock;
    public static int GameSpeedHotKeyLock;
    public static int EscKeyLock;
}
