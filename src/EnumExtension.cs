using System;
using System.Collections.Generic;
using System.ComponentModel;

public static class EnumExtension
{
    private static readonly Dictionary<Type, Dictionary<int, string>> mNameCache = new Dictionary<Type, Dictionary<int, string>>();

    /// <summary>
    /// The member's name, cached per enum type and value.
    /// </summary>
    public static string FastToString<T>(this T value, int intValue) where T : Enum
    {
        if (!mNameCache.TryGetValue(typeof(T), out var names))
        {
            names = new Dictionary<int, string>();
            mNameCache[typeof(T)] = names;
        }
        if (!names.TryGetValue(intValue, out var name))
        {
            name = value.ToString();
            names[intValue] = name;
        }
        return name;
    }

    /// <summary>
    /// The member's [Description] text, else its name.
    /// </summary>
    public static string ToChinese(this Enum value)
    {
        var name = value.ToString();
        var field = value.GetType().GetField(name);
        if (field != null && Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute desc)
        {
            return desc.Description;
        }
        return name;
    }

    /// <summary>
    /// True when every bit of flag is set in value (None: always).
    /// </summary>
    public static bool CheckFlag(this BattleActionResult value, BattleActionResult flag)
    {
        return (value & flag) == flag;
    }
}
