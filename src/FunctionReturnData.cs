/// <summary>
/// Holds one function result in a separate field per type; each setter also records in ReturnType
/// which field is current, so readers should check ReturnType before using the matching getter,
/// since other fields keep older values.
/// </summary>
public class FunctionReturnData
{
    public FunctionReturnType ReturnType;

    private object objectValue;
    private int intValue;
    private float floatValue;
    private bool boolValue;

    /// <summary>
    /// Clears all four values but leaves ReturnType unchanged, so after Reset the tag still names a
    /// type whose value is now zero, false or null.
    /// </summary>
    public void Reset()
    {
        objectValue = null;
        intValue = 0;
        floatValue = 0;
        boolValue = false;
    }

    public object ObjectValue
    {
        get { return objectValue; }
        set
        {
            ReturnType = FunctionReturnType.Object;
            objectValue = value;
        }
    }

    public int IntValue
    {
        get { return intValue; }
        set
        {
            ReturnType = FunctionReturnType.Int;
            intValue = value;
        }
    }

    public float FloatValue
    {
        get { return floatValue; }
        set
        {
            ReturnType = FunctionReturnType.Float;
            floatValue = value;
        }
    }

    public bool BoolValue
    {
        get { return boolValue; }
        set
        {
            ReturnType = FunctionReturnType.Bool;
            boolValue = value;
        }
    }
}
