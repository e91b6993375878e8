using System.Collections.Generic;

/// <summary>
/// Pool of plain objects; a recycled object comes back as it was left.
/// </summary>
public static class GenericPool<T> where T : new()
{
    private static readonly Stack<T> mPool = new Stack<T>();

    public static T Get()
    {
        return mPool.Count > 0 ? mPool.Pop() : new T();
    }

    public static void Recycle(T obj)
    {
        if (obj != null)
        {
            mPool.Push(obj);
        }
    }
}
