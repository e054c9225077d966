using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reading a rect from serialized data.
/// </summary>
public static class RectExtensions
{
    /// <summary>
    /// Reads "x", "y", "width", "height"; a missing key keeps that value, a null dictionary keeps the rect.
    /// </summary>
    public static Rect Deserialize(this Rect rect, Dictionary<string, object> dic)
    {
        if (dic == null)
            return rect;

        object value;
        if (dic.TryGetValue("x", out value))
            rect.x = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        if (dic.TryGetValue("y", out value))
            rect.y = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        if (dic.TryGetValue("width", out value))
            rect.width = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        if (dic.TryGetValue("height", out value))
            rect.height = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        return rect;
    }
}
