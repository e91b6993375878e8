using System.Collections.Generic;

/// <summary>
/// Pool of Contexts: GetContext hands out a cleared one, Recycle takes it back.
/// </summary>
public class ContextModel : ModelBase<ContextModel>
{
    private readonly Stack<Context> mPool = new Stack<Context>();

    public Context GetContext(ContextType type = ContextType.Default)
    {
        Context context = mPool.Count > 0 ? mPool.Pop() : new Context();
        context.Type = type;
        return context;
    }

    public void Recycle(Context context)
    {
        if (context == null)
        {
            return;
        }
        context.Reset();
        mPool.Push(context);
    }
}
