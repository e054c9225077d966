/*
 * Wires the Public, Private and Close buttons of the room-visibility popup in Awake. Each button
 * hides the popup. The first two then call whichever handler the owner assigned, and Close calls
 * none.
 */
using UnityEngine;

/// <summary>
/// The small popup asking whether a new nest room is public or private.
/// </summary>
public class WaitRoomPublicSetting : MonoBehaviour
{
    public System.Action publicHandler;
    public System.Action privateHandler;

    void Awake()
    {
        SetButton("BtnPublic", OnClickPublic);
        SetButton("BtnPrivate", OnClickPrivate);
        SetButton("BtnClose", OnClickClose);
    }

    /// <summary>
    /// A missing child is skipped, and a child without a UIButton gets one added. EventDelegate.Set
    /// replaces any existing onClick, so callbacks never pile up.
    /// </summary>
    private void SetButton(string path, EventDelegate.Callback callback)
    {
        Transform tf = transform.Find(path);
        if (tf == null)
        {
            return;
        }

        UIButton button = tf.GetComponent<UIButton>();
        if (button == null)
        {
            button = tf.gameObject.AddComponent<UIButton>();
        }

        EventDelegate.Set(button.onClick, callback);
    }

    void OnClickPublic()
    {
        // The popup hides before the handler runs, so a handler that reopens it is not undone.
        gameObject.SetActive(false);
        if (publicHandler != null) publicHandler();
    }

    void OnClickPrivate()
    {
        gameObject.SetActive(false);
        if (privateHandler != null) privateHandler();
    }

    void OnClickClose()
    {
        gameObject.SetActive(false);
    }
}
