using System;

public static class MartialMovesPropertyExtension
{
    /// <summary>
    /// Whether the martial move property is shown in the editor ([MartialMovesProperty]).
    /// </summary>
    public static bool CheckShowFlag(this MartialMovesProperty value)
    {
        var field = typeof(MartialMovesProperty).GetField(value.ToString());
        return field != null && Attribute.GetCustomAttribute(field, typeof(MartialMovesPropertyAttribute)) is MartialMovesPropertyAttribute attr && attr.ShowOnEditor;
    }
}
