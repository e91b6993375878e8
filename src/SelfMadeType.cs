/// <summary>
/// Four kinds with implicit values: Equipment 0, Summary 1, Record 2, Head 3.
/// </summary>
public enum SelfMadeType
{
    Equipment,
    Summary,
    Record,
    Head
}
