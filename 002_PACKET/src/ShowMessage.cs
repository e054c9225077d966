/*
 * Shows a localized battle notice on a label for a limited time, then clears and hides it. Show
 * and ShowDisplayAi both go through ShowText, which activates the object, sets the text and starts
 * a countdown. Update runs that countdown down each frame.
 */
using UnityEngine;

/// <summary>
/// The short battle notice in the middle of the screen ("not enough SP", "not enough stamina", or
/// an AI line), shown for a moment and then hidden.
/// </summary>
public class ShowMessage : MonoBehaviour
{
    private const float SHOW_TIME = 1.5f;

    private UILabel _label;
    /// <summary>
    /// Seconds left on screen. Zero or below means idle, so Update does nothing until ShowText sets
    /// it again.
    /// </summary>
    private float _remain;

    /// <summary>
    /// Resolved lazily on first use: this object's own UILabel if it has one, else the UILabel on
    /// its child named "Label".
    /// </summary>
    private UILabel label
    {
        get
        {
            if (_label == null)
            {
                _label = GetComponent<UILabel>();
                if (_label == null)
                {
                    _label = transform.Find("Label").GetComponent<UILabel>();
                }
            }

            return _label;
        }
    }

    public void Show(ShowMessageType type)
    {
        // Any other type shows nothing and leaves the current notice as it is.
        switch (type)
        {
            case ShowMessageType.NE_SP:
                ShowText(TableManager.instance.GetStringData("GameUI_Battle_NotEnoughSP"), SHOW_TIME);
                break;
            case ShowMessageType.NE_Stamina:
                ShowText(TableManager.instance.GetStringData("GameUI_Battle_NotEnoughStamina"), SHOW_TIME);
                break;
        }
    }

    public void ShowDisplayAi(string stringId, float displayTime)
    {
        // A zero or negative displayTime falls back to 1.5 seconds.
        ShowText(TableManager.instance.GetStringData(stringId), displayTime > 0f ? displayTime : SHOW_TIME);
    }

    private void ShowText(string text, float time)
    {
        gameObject.SetActive(true);
        label.text = text;
        // Calling again while a notice is up restarts the full time; it does not add to the time
        // left.
        _remain = time;
    }

    void Update()
    {
        if (_remain <= 0f)
        {
            return;
        }

        _remain -= Time.deltaTime;
        // At 60 fps a 1.5 second notice hides after about 90 frames.
        if (_remain <= 0f)
        {
            label.text = string.Empty;
            gameObject.SetActive(false);
        }
    }
}
