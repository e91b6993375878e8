/// <summary>
/// Two write kinds, Record and Summary, with implicit values 0 and 1.
/// </summary>
public enum MartialWriteType
{
    Record,
    Summary
}
