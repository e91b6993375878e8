using System.Collections.Generic;

public static class ListExtension
{
    /// <summary>
    /// A random element; the list must not be empty.
    /// </summary>
    public static T GetRandomValue<T>(this IList<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
