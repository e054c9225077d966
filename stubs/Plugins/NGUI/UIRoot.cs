// Stand-in for NGUI: UIRoot, the top of a UI hierarchy, with its design resolution.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public static readonly List<UIRoot> list = new List<UIRoot>();

    public int manualWidth = 1280;
    public int manualHeight = 720;

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    // Sends the message to every object under every UI root.
    public static void Broadcast(string funcName)
    {
        foreach (UIRoot root in list.ToArray())
        {
            if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
        }
    }
}
