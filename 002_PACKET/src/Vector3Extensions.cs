using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ground-plane helpers (the y axis is ignored) and reading a vector from serialized data.
/// </summary>
public static class Vector3Extensions
{
    public static float DistanceToXZ(this Vector3 from, Vector3 to)
    {
        float dx = to.x - from.x;
        float dz = to.z - from.z;
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    /// <summary>
    /// The unit direction from 'from' to 'to' on the ground plane; zero when they stand on the same spot.
    /// </summary>
    public static Vector3 DirectionToXZ(this Vector3 from, Vector3 to)
    {
        Vector3 dir = new Vector3(to.x - from.x, 0f, to.z - from.z);
        return dir.normalized;
    }

    /// <summary>
    /// Reads "x", "y", "z"; a missing key keeps that component, a null dictionary keeps the vector.
    /// </summary>
    public static Vector3 Deserialize(this Vector3 vector, Dictionary<string, object> dic)
    {
        if (dic == null)
            return vector;

        object value;
        if (dic.TryGetValue("x", out value))
            vector.x = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        if (dic.TryGetValue("y", out value))
            vector.y = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        if (dic.TryGetValue("z", out value))
            vector.z = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        return vector;
    }
}
