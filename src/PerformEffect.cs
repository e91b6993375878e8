/*
 * Bit flags for move effects: disarm 1 and combo 2, combinable.
 */
using System.ComponentModel;

public enum PerformEffect
{
    [Description("缴械")]
    Disarm = 1 << 0,
    [Description("连击")]
    Combo = 1 << 1,
}
