/*
 * Reuses dictionaries of one key and value type. Get pops a pooled dictionary or makes a new one,
 * and Recycle clears a dictionary and pushes it back. Block wraps Get so that disposing the
 * returned handle recycles the dictionary, as a using statement does. Each closed generic type has
 * its own static pool.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Pool of dictionaries, in the form of ListPool.
/// </summary>
public static class DictionaryPool<TKey, TValue>
{
    private static readonly Stack<Dictionary<TKey, TValue>> mPool = new Stack<Dictionary<TKey, TValue>>();

    public static Dictionary<TKey, TValue> Get()
    {
        return mPool.Count > 0 ? mPool.Pop() : new Dictionary<TKey, TValue>();
    }

    public static void Recycle(Dictionary<TKey, TValue> dict)
    {
        if (dict != null)
        {
            dict.Clear();
            mPool.Push(dict);
        }
    }

    public static IDisposable Block(out Dictionary<TKey, TValue> dict)
    {
        dict = Get();
        return new PoolBlock(dict);
    }

    private class PoolBlock : IDisposable
    {
        private Dictionary<TKey, TValue> mDict;

        public PoolBlock(Dictionary<TKey, TValue> dict)
        {
            mDict = dict;
        }

        public void Dispose()
        {
            Recycle(mDict);
            // Clearing the field makes a second Dispose pass null, which Recycle ignores, so the
            // dictionary is pushed only once.
            mDict = null;
        }
    }
}
