/// <summary>
/// The arguments a scripted function reads while it runs (the trigger, the entity, the damage ...),
/// one int and one object slot per ContextArgType. Taken from and given back to ContextModel.
/// </summary>
public class Context
{
    public ContextType Type;
    private readonly int[] mIntArgs = new int[(int)ContextArgType.Count];
    private readonly object[] mObjectArgs = new object[(int)ContextArgType.Count];

    public void SetIntArg(ContextArgType argType, int value)
    {
        mIntArgs[(int)argType] = value;
    }

    public int GetIntArg(ContextArgType argType)
    {
        return mIntArgs[(int)argType];
    }

    public void SetObjectArg(ContextArgType argType, object value)
    {
        mObjectArgs[(int)argType] = value;
    }

    /// <summary>
    /// Null (or default) when the slot is empty or holds another type.
    /// </summary>
    public T GetObjectArg<T>(ContextArgType argType)
    {
        return mObjectArgs[(int)argType] is T value ? value : default(T);
    }

    public void Reset()
    {
        Type = ContextType.Default;
        System.Array.Clear(mIntArgs, 0, mIntArgs.Length);
        System.Array.Clear(mObjectArgs, 0, mObjectArgs.Length);
    }
}
