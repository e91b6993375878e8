/// <summary>
/// Gives each T one shared static instance, built by the static constructor before first use.
/// </summary>
public class Singleton<T> where T : new()
{
    protected static T instance;

    public static T Instance
    {
        get { return instance; }
    }

    protected Singleton()
    {
    }

    static Singleton()
    {
        instance = default(T) == null ? new T() : default(T);
    }
}
