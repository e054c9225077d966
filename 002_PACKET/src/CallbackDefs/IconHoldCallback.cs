using UnityEngine;

namespace CallbackDefs
{
    /// <summary>
    /// Called when an item icon is held; receives the icon's GameObject.
    /// </summary>
    public delegate void IconHoldCallback(GameObject iconObject);
}
