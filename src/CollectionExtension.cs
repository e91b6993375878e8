using System.Collections.Generic;

public static class CollectionExtension
{
    /// <summary>
    /// A random element of the list (default for an empty one).
    /// </summary>
    public static T GetRandomValue<T>(this IList<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
