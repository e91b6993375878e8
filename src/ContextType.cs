/// <summary>
/// Two context kinds, Default and Modifier, with Count equal to 2.
/// </summary>
public enum ContextType
{
    Default = 0,

    Modifier,

    Count
}
