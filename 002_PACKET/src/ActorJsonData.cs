/*
 * Converts by reflection between MiniJSON-style dictionaries and plain objects. ReadObject walks
 * the public instance fields, converts each value present with ReadValue and stores it, recursing
 * into nested objects and lists; WriteObject does the reverse through WriteValue. Subclasses get
 * Serialize and Deserialize as defaults and may override them, and nested types that implement
 * ISerializable are handled through those methods instead of reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the actor/FX definitions read from JSON (MiniJSON dictionaries). Keys are the public
/// field names; a missing key keeps the field's default. Enums take their name or number, vectors
/// an {x,y,z} object or [x,y,z] list, lists a JSON array.
/// </summary>
public abstract class ActorJsonData : ISerializable
{
    public virtual Dictionary<string, object> Serialize()
    {
        return WriteObject(this);
    }

    public virtual void Deserialize(Dictionary<string, object> dic)
    {
        ReadObject(this, dic);
    }

    public static void ReadObject(object target, Dictionary<string, object> dic)
    {
        if (target == null || dic == null)
            return;

        FieldInfo[] fields = target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        for (int i = 0; i < fields.Length; ++i)
        {
            object raw;
            // Absent keys leave the field as constructed, and extra keys are ignored.
            if (dic.TryGetValue(fields[i].Name, out raw) == false)
                continue;

            // The current value is passed in so that nested objects are filled in place rather
            // than replaced.
            fields[i].SetValue(target, ReadValue(fields[i].FieldType, raw, fields[i].GetValue(target)));
        }
    }

    private static object ReadValue(Type type, object raw, object current)
    {
        // An explicit JSON null resets the field: the default for value types (0, false or an
        // empty struct), null otherwise.
        if (raw == null)
            return type.IsValueType ? Activator.CreateInstance(type) : null;

        if (type == typeof(string))
            return Convert.ToString(raw);
        if (type.IsEnum)
        {
            // Names match ignoring case; numbers map straight to a value, even one that no member
            // has.
            if (raw is string)
                return Enum.Parse(type, (string)raw, true);
            return Enum.ToObject(type, Convert.ToInt64(raw));
        }
        if (type == typeof(int)) return Convert.ToInt32(raw);
        if (type == typeof(uint)) return Convert.ToUInt32(raw);
        if (type == typeof(long)) return Convert.ToInt64(raw);
        if (type == typeof(float)) return Convert.ToSingle(raw, System.Globalization.CultureInfo.InvariantCulture);
        if (type == typeof(double)) return Convert.ToDouble(raw, System.Globalization.CultureInfo.InvariantCulture);
        if (type == typeof(bool))
        {
            if (raw is bool)
                return raw;
            // Numbers also work: 0 is false and any other number is true.
            return Convert.ToInt32(raw) != 0;
        }
        if (type == typeof(Vector3))
        {
            float[] v = ReadFloats(raw, 3);
            return new Vector3(v[0], v[1], v[2]);
        }
        if (type == typeof(Color))
        {
            float[] v = ReadFloats(raw, 4);
            // Alpha defaults to 1 only for a list with fewer than four numbers; an object without
            // a or w leaves alpha at 0.
            return new Color(v[0], v[1], v[2], raw is IList && ((IList)raw).Count < 4 ? 1f : v[3]);
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type elementType = type.GetGenericArguments()[0];
            // A new list is always built, so list fields are replaced, not appended to; elements
            // get no current value, and a non-array value gives an empty list.
            IList list = (IList)Activator.CreateInstance(type);
            IList source = raw as IList;
            if (source != null)
            {
                for (int i = 0; i < source.Count; ++i)
                    list.Add(ReadValue(elementType, source[i], null));
            }
            return list;
        }

        Dictionary<string, object> child = raw as Dictionary<string, object>;
        // Any other value that is not a JSON object, such as a number given for a class field,
        // keeps the current value.
        if (child == null)
            return current;

        // Creating a missing instance needs a public parameterless constructor.
        object obj = current ?? Activator.CreateInstance(type);
        ISerializable serializable = obj as ISerializable;
        if (serializable != null)
            serializable.Deserialize(child);
        else
            ReadObject(obj, child);
        return obj;
    }

    private static float[] ReadFloats(object raw, int count)
    {
        float[] result = new float[count];
        IList list = raw as IList;
        if (list != null)
        {
            for (int i = 0; i < count && i < list.Count; ++i)
                result[i] = Convert.ToSingle(list[i], System.Globalization.CultureInfo.InvariantCulture);
            return result;
        }

        Dictionary<string, object> dic = raw as Dictionary<string, object>;
        if (dic != null)
        {
            // At each position, x, y, z or w is tried first, then r, g, b or a; missing ones stay
            // 0. Example: {"x":1,"y":2} reads as (1, 2, 0).
            string[] keys = { "x", "y", "z", "w" };
            string[] colorKeys = { "r", "g", "b", "a" };
            for (int i = 0; i < count; ++i)
            {
                object value;
                if (dic.TryGetValue(keys[i], out value) || dic.TryGetValue(colorKeys[i], out value))
                    result[i] = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        return result;
    }

    public static Dictionary<string, object> WriteObject(object source)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        FieldInfo[] fields = source.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        for (int i = 0; i < fields.Length; ++i)
            dic.Add(fields[i].Name, WriteValue(fields[i].GetValue(source)));
        return dic;
    }

    private static object WriteValue(object value)
    {
        // Strings, bools and other primitives go out unchanged; enums go out as their names, which
        // ReadValue reads back by name.
        if (value == null || value is string || value is bool || value.GetType().IsPrimitive)
            return value;
        if (value is Enum)
            return value.ToString();
        if (value is Vector3)
        {
            Vector3 v = (Vector3)value;
            // Vectors and colors are written as arrays, the list form that ReadFloats accepts.
            return new List<object> { v.x, v.y, v.z };
        }
        if (value is Color)
        {
            Color c = (Color)value;
            return new List<object> { c.r, c.g, c.b, c.a };
        }
        IList list = value as IList;
        if (list != null)
        {
            List<object> result = new List<object>(list.Count);
            for (int i = 0; i < list.Count; ++i)
                result.Add(WriteValue(list[i]));
            return result;
        }
        // Lists are checked before ISerializable; nested objects use their own Serialize when they
        // have one, and reflection otherwise.
        ISerializable serializable = value as ISerializable;
        if (serializable != null)
            return serializable.Serialize();
        return WriteObject(value);
    }
}
