/// <summary>
/// Prologue step kinds: Text 0, Select 1 and InputName 2.
/// </summary>
public enum PrologueDescType
{
    Text,
    Select,
    InputName
}
