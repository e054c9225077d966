// Stand-in for the Metaps analytics SDK: keeps the events and purchases it is given (readable in Tracked), sends nothing.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MetapsAnalyticsScript : MonoBehaviour
{
    private static readonly List<string> tracked = new List<string>();

    /// <summary>Everything tracked so far, one line each, e.g. "event GachaEvent 01_Box 1".</summary>
    public static IList<string> Tracked
    {
        get { return tracked.AsReadOnly(); }
    }

    public static void TrackEvent(string category, string name)
    {
        TrackEvent(category, name, 1);
    }

    public static void TrackEvent(string category, string name, int value)
    {
        tracked.Add("event " + category + " " + name + " " + value.ToString(CultureInfo.InvariantCulture));
    }

    public static void TrackPurchase(string productId, double price, string currency)
    {
        tracked.Add("purchase " + productId + " " + price.ToString(CultureInfo.InvariantCulture) + " " + currency);
    }
}
