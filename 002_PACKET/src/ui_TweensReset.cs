/*
 * Replays all UITweeners under this object RepeatCount times. When AutoTweensReset is set, Awake
 * registers OnFinish on each tween. OnEnable resets the count and restarts every tween. Once all
 * rounds finish, it sends OnTweensFinish to the parent and, if DisableAtFinish is set, deactivates
 * itself.
 */
using UnityEngine;

public class UI_TweensReset : MonoBehaviour
{
    public bool AutoTweensReset = true;
    public bool DisableAtFinish = false;
    public int RepeatCount = 1;
    int FinishTweens = 0;
    int PlayCount = 0; //현재 플레이 횟수
    EventDelegate EndDelegate = new EventDelegate();
    UITweener[] mUITweens;

    void OnEnable()
    {
        RePlay();
    }

    void OnDisable()
    {
    }
    public void RePlay()
    {
        PlayCount = 0;
        FinishTweens = 0;
        ResetAll();
    }

    void Awake()
    {
        if (AutoTweensReset)
        {
            EndDelegate.Set(this, "OnFinish");
            mUITweens = transform.GetComponentsInChildren<UITweener>();
            for (int i = 0; i < mUITweens.Length; i++)
            {
                mUITweens[i].AddOnFinished(EndDelegate);
            }
        }
    }
    // Use this for initialization
    void Start()
    {
        PlayCount = 0;
        FinishTweens = 0;
    }

    void OnFinish()
    {
        FinishTweens++;
        //all tween finish
        if (FinishTweens >= mUITweens.Length)
        {
            FinishTweens = 0;
            PlayCount++;
            if (RepeatCount > PlayCount)
            {
                ResetAll();
            }

            if (RepeatCount <= PlayCount)
            {
                if (gameObject.transform.parent)
                {
                    gameObject.transform.parent.gameObject.SendMessage("OnTweensFinish", SendMessageOptions.DontRequireReceiver);
                }

                if (DisableAtFinish)
                {
                    NGUITools.SetActiveSelf(gameObject, false);
                }
            }
        }
    }
    public void ResetAll()
    {
        if (mUITweens != null)
        {
            for (int i = 0; i < mUITweens.Length; i++)
            {
                mUITweens[i].ResetToBeginning();
                mUITweens[i].PlayForward();
            }
        }
    }

    public void TweensReset(UITweener inTween)
    {
        // Manual restarts apply only when automatic replay is off. In that case mUITweens stays
        // null and ResetAll does nothing.
        if (AutoTweensReset)
            return;

        if (inTween == null)
            return;

        inTween.ResetToBeginning();
        inTween.PlayForward();
    }
}
