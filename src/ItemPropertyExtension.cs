using System;
using System.Reflection;

/// <summary>
/// Reads the ItemProperty attribute's groups off an ItemProperty member.
/// </summary>
public static class ItemPropertyExtension
{
    public static bool CheckUsage(this ItemProperty prop, ItemPropertyType usage)
    {
        var field = typeof(ItemProperty).GetField(prop.ToString(), BindingFlags.Public | BindingFlags.Static);
        var attribute = field == null ? null : field.GetCustomAttribute<ItemPropertyAttribute>();
        return attribute != null && (attribute.Type & usage) == usage;
    }
}
