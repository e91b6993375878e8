// Stand-in for the Zstring plug-in's extension methods (ToZstring, CastZstring), reached as x.ToZstring() or Extension.ToZstring(x).
using System;

public static class Extension
{
    public static Zstring ToZstring(this int value) => value;
    public static Zstring ToZstring(this long value) => value;
    public static Zstring ToZstring(this float value) => value;
    public static Zstring ToZstring(this double value) => value;
    public static Zstring ToZstring(this string value) => value;
    public static Zstring ToZstring(this Enum value) => value?.ToString();

    public static Zstring CastZstring(this string value) => value;
    public static Zstring CastZstring(this int value) => value;
    public static Zstring CastZstring(this long value) => value;
    public static Zstring CastZstring(this float value) => value;
    public static Zstring CastZstring(this double value) => value;
}
