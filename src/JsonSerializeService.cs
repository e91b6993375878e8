/*
 * Converts objects to and from JSON on top of LitJson. Serialize walks an object recursively
 * through Write. Write passes scalars to JsonMapper, writes enums as integers and floats as
 * doubles, and turns dictionaries, other enumerables and plain objects into JSON objects and
 * arrays. Deserialize lets LitJson parse the text into a JsonData tree, and ToValue builds the
 * requested type from that tree recursively. ToKey converts dictionary keys back from their string
 * form, accepting either the numbers or the names that enums may arrive as.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LitJson;

public class JsonSerializeService : ISerializeService
{
    /// <summary>
    /// Public fields and properties, as LitJson writes them, less the [NonSerializedProperty] ones.
    /// </summary>
    public string Serialize(object obj)
    {
        var writer = new JsonWriter();
        Write(writer, obj);
        return writer.ToString();
    }

    private static void Write(JsonWriter writer, object obj)
    {
        // Nulls, strings, bools, LitJson wrappers, decimals and every primitive except float go
        // straight to LitJson. Floats are kept out of this branch so they reach the float branch
        // below.
        if (obj == null || obj is string || obj is bool || obj is IJsonWrapper || (obj.GetType().IsPrimitive && !(obj is float)) || obj is decimal)
        {
            JsonMapper.ToJson(obj, writer);
            return;
        }
        var type = obj.GetType();
        if (type.IsEnum)
        {
            // An enum is written as its integer value, so a member with value 3 is written as 3,
            // not as its name.
            writer.Write(Convert.ToInt32(obj));
            return;
        }
        // Going through the "R" string avoids widening noise: 0.1f cast directly to double gives
        // 0.100000001490116, while parsing "0.1" gives 0.1.
        if (obj is float number)
        {
            // Written as its shortest decimal form, which LitJson marks as a decimal ("2.0").
            writer.Write(double.Parse(number.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            return;
        }
        if (obj is IDictionary dict)
        {
            writer.WriteObjectStart();
            foreach (DictionaryEntry entry in dict)
            {
                // Keys are written with ToString, so int keys become text such as "5" and enum
                // keys become member names; ToKey reverses this on reading.
                writer.WritePropertyName(entry.Key.ToString());
                Write(writer, entry.Value);
            }
            writer.WriteObjectEnd();
            return;
        }
        // This test comes after the dictionary test, and after the string test in the first
        // branch, because dictionaries and strings are also IEnumerable.
        if (obj is IEnumerable list)
        {
            writer.WriteArrayStart();
            foreach (var item in list)
            {
                Write(writer, item);
            }
            writer.WriteArrayEnd();
            return;
        }
        writer.WriteObjectStart();
        // Public instance fields are written before properties; private and static members are
        // skipped.
        foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            writer.WritePropertyName(field.Name);
            Write(writer, field.GetValue(obj));
        }
        foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            // Write-only properties, indexers and properties marked NonSerializedProperty,
            // including inherited marks, are left out.
            if (property.CanRead && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(NonSerializedPropertyAttribute), true))
            {
                writer.WritePropertyName(property.Name);
                Write(writer, property.GetValue(obj));
            }
        }
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// LitJson parses the text; the typed values are then built here, because the data's
    /// dictionaries are keyed by ints and enums as well as by strings.
    /// </summary>
    public T Deserialize<T>(string json)
    {
        return (T)ToValue(JsonMapper.ToObject(json), typeof(T));
    }

    public object Deserialize(string json, Type type)
    {
        return ToValue(JsonMapper.ToObject(json), type);
    }

    /// <summary>
    /// Builds a value of the requested type from a parsed node, recursing into arrays and objects.
    /// A nullable type is handled as its underlying type.
    /// </summary>
    private static object ToValue(JsonData data, Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (data == null)
        {
            // A null node gives the default for value types, for example 0 for int, and null for
            // reference types.
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
        if (type == typeof(JsonData))
        {
            return data;
        }
        if (type == typeof(object))
        {
            // The one untyped field of the data, FunctionArg.Value, holds a nested function or a
            // plain value (the game's decimals are floats).
            if (data.IsObject)
            {
                return ToValue(data, typeof(CustomFunction));
            }
            if (data.IsDouble)
            {
                return (float)(double)data;
            }
            if (!data.IsArray)
            {
                // Other scalars become a string, a bool or an int, and an array is returned as raw
                // JsonData.
                return ToValue(data, data.IsString ? typeof(string) : data.IsBoolean ? typeof(bool) : typeof(int));
            }
            return data;
        }
        if (data.IsArray)
        {
            // The element type comes from the array type or from the first generic argument, so
            // List<int> gives int. Elements are collected into a List<> first.
            var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            for (int i = 0; i < data.Count; i++)
            {
                list.Add(ToValue(data[i], elementType));
            }
            if (!type.IsArray)
            {
                // If a List<> of the element type fits the requested type, the list itself is
                // returned. Otherwise the type is constructed with the list as its single
                // constructor argument.
                return type.IsAssignableFrom(list.GetType()) ? list : Activator.CreateInstance(type, list);
            }
            // For an array, the collected elements are copied into a typed array of exactly that
            // length.
            var array = Array.CreateInstance(elementType, list.Count);
            list.CopyTo(array, 0);
            return array;
        }
        if (data.IsObject)
        {
            if (type.IsAbstract)
            {
                // An abstract class names its concrete class from the data (MapEntityData by Type).
                type = (Type)type.GetMethod("GetJsonType").Invoke(null, new object[] { data });
            }
            // The true argument also allows a non-public parameterless constructor.
            var instance = Activator.CreateInstance(type, true);
            if (instance is IDictionary dict)
            {
                // The key and value types come from the dictionary type's first two generic
                // arguments.
                var args = type.GetGenericArguments();
                foreach (var key in data.Keys)
                {
                    dict[ToKey(key, args[0])] = ToValue(data[key], args[1]);
                }
                return instance;
            }
            foreach (var key in data.Keys)
            {
                // Each JSON key is matched by exact name, first to a public field and then to a
                // writable public property. Keys that match neither are ignored.
                var field = type.GetField(key, BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    field.SetValue(instance, ToValue(data[key], field.FieldType));
                    continue;
                }
                var property = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(instance, ToValue(data[key], property.PropertyType));
                }
            }
            return instance;
        }
        IJsonWrapper wrapper = data;
        // Scalars are first unwrapped as the CLR type LitJson parsed them into: 3 arrives as an
        // int and 3.5 as a double.
        object value = data.IsString ? wrapper.GetString()
            : data.IsBoolean ? wrapper.GetBoolean()
            : data.IsDouble ? (object)wrapper.GetDouble()
            : data.IsLong ? wrapper.GetLong()
            : (object)wrapper.GetInt();
        if (type.IsEnum)
        {
            // Enums accept either a name or a number, so a member with value 2 can be given as its
            // name or as 2.
            return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, Convert.ToInt64(value));
        }
        // Other conversions use the invariant culture, so a parsed double 2.5 requested as float
        // becomes 2.5f.
        return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    private static object ToKey(string key, Type type)
    {
        // Keys always arrive as strings. Enum keys may be names or numeric strings; other key
        // types are parsed with the invariant culture, so "12" becomes 12 for an int key.
        if (type.IsEnum)
        {
            return Enum.Parse(type, key);
        }
        return Convert.ChangeType(key, type, System.Globalization.CultureInfo.InvariantCulture);
    }
}
