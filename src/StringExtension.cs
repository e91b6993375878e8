/*
 * Replaces the placeholder token that LocalizationManager.FormatParamMap holds for a key.
 * Overloads cover plain strings, Zstring (converted through string) and StringBuilder, which is
 * changed in place and returned. A key missing from the map throws KeyNotFoundException.
 */
using System.Text;

public static class StringExtension
{
    /// <summary>
    /// Replaces the placeholder token of key (LocalizationManager.FormatParamMap, e.g. "ENTITY" ->
    /// "[ENTITY]") with value.
    /// </summary>
    public static string ReplaceParam(this string text, string key, string value)
    {
        return text.Replace(Singleton<LocalizationManager>.Instance.FormatParamMap[key], value);
    }

    public static Zstring ReplaceParam(this Zstring text, string key, string value)
    {
        return ((string)text).ReplaceParam(key, value);
    }

    public static StringBuilder ReplaceParam(this StringBuilder builder, string key, string value)
    {
        return builder.Replace(Singleton<LocalizationManager>.Instance.FormatParamMap[key], value);
    }
}
