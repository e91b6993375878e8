/// <summary>
/// How a VariableValue is read: a literal integer, or the ID of a formula.
/// </summary>
public enum VariableValueType
{
    Value = 0,
    Formular = 1,
    Count = 2,
    All = Count,
    Constant = Value,
}
