/*
 * Recycles Stack<T> objects per element type through a static free list. Get pops a cleared stack
 * or allocates a new one, and Recycle clears a stack and stores it. Block pairs a stack with a
 * disposable handle, so a using statement returns the stack on Dispose.
 */
using System;
using System.Collections.Generic;

public static class StackPool<T>
{
    public static Stack<T> Get()
    {
        if (mStack.Count > 0)
        {
            return mStack.Pop();
        }

        return new Stack<T>();
    }

    public static void Recycle(Stack<T> stack)
    {
        if (stack != null)
        {
            stack.Clear();
            mStack.Push(stack);
        }
    }

    public static IDisposable Block(out Stack<T> stack)
    {
        stack = Get();
        StackPoolBlock ret;
        if (blockStack.Count > 0)
        {
            ret = blockStack.Pop();
        }
        else
        {
            ret = new StackPoolBlock();
        }

        ret.cacheStack = stack;
        return ret;
    }

    private static readonly Stack<Stack<T>> mStack = new Stack<Stack<T>>();
    private static readonly Stack<StackPoolBlock> blockStack = new Stack<StackPoolBlock>();

    public class StackPoolBlock : IDisposable
    {
        public Stack<T> cacheStack;

        public void Dispose()
        {
            StackPool<T>.Recycle(cacheStack);
            cacheStack = null;
            // The handle is pooled too, so Block reuses it instead of allocating one for each
            // using block.
            StackPool<T>.blockStack.Push(this);
        }
    }
}
