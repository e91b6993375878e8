/// <summary>
/// A key and a value that can both be set, kept in lists (and in the data files) where a
/// dictionary would not keep order or duplicates.
/// </summary>
public class WritableKeyValuePair<TKey, TValue>
{
    public TKey Key;
    public TValue Value;

    public WritableKeyValuePair()
    {
    }

    public WritableKeyValuePair(TKey key, TValue value)
    {
        Key = key;
        Value = value;
    }
}
