/*
 * Shows and hides a UI object with NGUI tweens. PlayOn activates the object and restarts every On
 * tween from the beginning. PlayOff restarts every Off tween and returns the longest duration, and
 * when state is true it deactivates the object after that delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_TweenOnOff : MonoBehaviour
{
    public UITweener[] On;
    public UITweener[] Off;
    float OffDelay = 0;

    void Start()
    {

    }

    public void PlayOn()
    {
        // Cancels a pending deactivation from PlayOff, so a quick off-then-on leaves the object
        // visible.
        StopAllCoroutines();
        gameObject.SetActive(true);
        for (int i = 0; i < On.Length; i++)
        {
            On[i].ResetToBeginning();
            On[i].PlayForward();
        }
    }
    public float PlayOff(bool state)
    {
        OffDelay = 0;
        for (int i = 0; i < Off.Length; i++)
        {
            OffDelay = Mathf.Max(OffDelay, Off[i].duration);
            Off[i].ResetToBeginning();
            Off[i].PlayForward();
        }
        if (state)
        {
            StartCoroutine(DelayCoroutine(false, OffDelay));
        }
        return OffDelay;
    }
    IEnumerator DelayCoroutine(bool state, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        gameObject.SetActive(state);
    }

    void Update()
    {

    }
}
