/*
 * Shows one notice line with a system prefix, then counts three seconds in Update before invoking
 * the stored callback once. Each Init restarts the timer and replaces the callback, so a new
 * notice during the wait delays and overrides the earlier one.
 */
using UnityEngine;

public class NoticeMessage : MonoBehaviour
{
    public UILabel messageLabel;
    public EventDelegate.Callback onCallBack = null;

    private bool bPlayed = false;
    private string systemString = string.Empty;

    float fProcessTime = 0.0f;

    void Update()
    {
        if (bPlayed == false) return;

        fProcessTime += Time.deltaTime;

        if (fProcessTime >= 3.0f)
        {
            bPlayed = false;
            fProcessTime = 0.0f;

            if (onCallBack != null) onCallBack();
        }
    }

    public void Init(string message, EventDelegate.Callback okCallback = null)
    {
        // The prefix is read from the string table on the first call and cached for later notices.
        if (string.IsNullOrEmpty(systemString))
            systemString = TableManager.instance.GetStringData("GameUI_Common_Chat_System");

        // The prefix is wrapped in NGUI color markup, and [-] ends that color before the message
        // text.
        messageLabel.text = string.Format("[FFFF00][{0}][-] : {1}", systemString, message);
        bPlayed = true;
        fProcessTime = 0.0f;

        onCallBack = okCallback;
    }
}
