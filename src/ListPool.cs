using System;
using System.Collections.Generic;

/// <summary>
/// Pool of lists, in the form of StackPool: Get hands out an empty list, Block gives it back on
/// Dispose.
/// </summary>
public static class ListPool<T>
{
    private static readonly Stack<List<T>> mPool = new Stack<List<T>>();

    public static List<T> Get()
    {
        return mPool.Count > 0 ? mPool.Pop() : new List<T>();
    }

    public static void Recycle(List<T> list)
    {
        if (list != null)
        {
            list.Clear();
            mPool.Push(list);
        }
    }

    public static IDisposable Block(out List<T> list)
    {
        list = Get();
        return new PoolBlock(list);
    }

    private class PoolBlock : IDisposable
    {
        private List<T> mList;

        public PoolBlock(List<T> list)
        {
            mList = list;
        }

        public void Dispose()
        {
            Recycle(mList);
            mList = null;
        }
    }
}
