/*
 * Reflection-based copying of arbitrary objects: CloneObject casts the result of Clone, which
 * recurses through arrays, dictionaries, lists and plain objects. Strings, delegates, Unity
 * objects, primitives and enums come back as the same reference, while containers always get fresh
 * instances, and deep decides whether their elements are copied too.
 */
using System;
using System.Collections;
using System.Reflection;

public static class ObjectExtension
{
    /// <summary>
    /// A copy of the object: its fields (private ones too), with collections of its own. deep also
    /// copies the objects it refers to; otherwise the copy shares them. Computed properties
    /// ([NonClonedProperty]) have no fields and are not copied.
    /// </summary>
    public static T CloneObject<T>(this T obj, bool deep = false)
    {
        return (T)Clone(obj, deep);
    }

    private static object Clone(object obj, bool deep)
    {
        // These come back as the same reference, null included, so a Unity object or delegate
        // field stays shared even in a deep copy.
        if (obj == null || obj is string || obj is Delegate || obj is UnityEngine.Object || obj.GetType().IsPrimitive || obj.GetType().IsEnum)
        {
            return obj;
        }
        var type = obj.GetType();
        if (obj is Array array)
        {
            // Array.Clone makes a shallow copy; only when deep is each element then replaced by
            // its own clone.
            var arrayCopy = (Array)array.Clone();
            for (int i = 0; deep && i < array.Length; i++)
            {
                arrayCopy.SetValue(Clone(array.GetValue(i), true), i);
            }
            return arrayCopy;
        }
        if (obj is IDictionary dict)
        {
            // The runtime type needs a public parameterless constructor, so a dictionary built
            // with a custom comparer gets the default comparer in its copy.
            var dictCopy = (IDictionary)Activator.CreateInstance(type);
            foreach (DictionaryEntry entry in dict)
            {
                dictCopy[entry.Key] = deep ? Clone(entry.Value, true) : entry.Value;
            }
            return dictCopy;
        }
        if (obj is IList list)
        {
            var listCopy = (IList)Activator.CreateInstance(type);
            foreach (var item in list)
            {
                listCopy.Add(deep ? Clone(item, true) : item);
            }
            return listCopy;
        }
        // MemberwiseClone is protected, so it is reached by reflection; it copies every field
        // shallowly, and the loop below replaces some of them.
        var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, null);
        // Walks up the base types because DeclaredOnly leaves out inherited fields. Without deep
        // only ICollection fields are re-cloned, so a shallow copy still owns its lists, e.g. a
        // List field becomes a new list holding the same items.
        for (var t = type; t != null; t = t.BaseType)
        {
            foreach (var field in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var value = field.GetValue(obj);
                if (deep || value is ICollection)
                {
                    field.SetValue(copy, Clone(value, deep));
                }
            }
        }
        return copy;
    }
}
