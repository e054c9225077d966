/*
 * Steps a tutorial through a list of screens one page at a time, advancing each time the child
 * "TouchBox" is clicked. Awake hooks up the click handler and hides every entry, then Start shows
 * the first page, or finishes at once if the list is empty. Update counts time since the current
 * page opened, and clicks before 0.7 seconds are ignored. A click on the last page hides it and
 * raises a completion event once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialScreenFX : MonoBehaviour
{
    public List<SetupScreenFX> m_Setup;

    /// <summary>
    /// -1 means no page is showing; TurnOffCurrent resets to this value.
    /// </summary>
    private int       m_CurrentIndex = -1;
    private int       m_SetupCount;
    private bool      m_IsFinished;
    private float     m_TimeSinceOpenPage;

    #region - Awake / Start -
    private void Awake()
    {
        GameObject tempTouchBox = transform.Find("TouchBox").gameObject;
        UIEventTrigger tempTouchBoxComponentEventTrigger = tempTouchBox.GetComponent<UIEventTrigger>() as UIEventTrigger;
        EventDelegate.Set(tempTouchBoxComponentEventTrigger.onClick, OnClickTouchBox);
        
        // The count is read once here, so every later index check uses the list's size at Awake.
        m_SetupCount = m_Setup.Count;
        for (int i = 0; i < m_Setup.Count; i++)
        {
            SetupScreenFX item = m_Setup[i];
            if (item != null)
                item.TurnOff();
        }
    }

    private void Start()
    {
        if (m_SetupCount > 0)
        {
            ShowScreenAtIndex(0);
        }
        else
        {
            FinishScreenFX();
        }
    }
    #endregion

    #region - Private Functions -
    private void TurnOffCurrent()
    {
        if (m_CurrentIndex >= 0 && m_CurrentIndex < m_SetupCount)
        {
            if (m_Setup[m_CurrentIndex] != null)
                m_Setup[m_CurrentIndex].TurnOff();

            m_CurrentIndex = -1;
        }

        // Resetting here makes each newly shown page start its click delay from zero.
        m_TimeSinceOpenPage = 0f;
    }

    private void ShowScreenAtIndex(int index)
    {
        TurnOffCurrent();

        if (index >= 0 && index < m_SetupCount)
        {
            m_CurrentIndex = index;

            if (m_Setup[m_CurrentIndex] != null)
                m_Setup[m_CurrentIndex].TurnOn();
        }
    }

    private void OnClickTouchBox()
    {
        if (m_IsFinished)
            return;

        float limitTime = 0.7f;
        // A click 0.5 seconds after a page opens is dropped, not queued.
        if (m_TimeSinceOpenPage < limitTime)
            return;

        if (m_CurrentIndex >= 0 && m_CurrentIndex < m_SetupCount)
        {
            if ((m_CurrentIndex + 1) < m_SetupCount)
            {
                ShowScreenAtIndex(m_CurrentIndex + 1);
            }
            else
            {
                // With three entries, a click at index 2 finishes instead of advancing.
                FinishScreenFX();
            }
        }
    }

    private void FinishScreenFX()
    {
        // Keeps the completion event to a single firing.
        if (m_IsFinished)
            return;

        m_IsFinished = true;
        TurnOffCurrent();

        EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_COMPLETE_SCREEN_FX");
    }
    #endregion

    #region - Update -
    private void Update()
    {
        if (!m_IsFinished)
        {
            // When timeScale is zero, Time.deltaTime is also zero, so the timer switches sources
            // to keep advancing during a pause.
            if (Time.timeScale != 0f)
                m_TimeSinceOpenPage += Time.deltaTime;
            else
                m_TimeSinceOpenPage += RealTime.deltaTime;
        }
    }
    #endregion

    #region - SetupScreenFX -
    [Serializable]
    public class SetupScreenFX
    {
        public GameObject m_ScreenLandscape;
        public GameObject m_ScreenPortrait;

        public void TurnOff()
        {
            if (m_ScreenLandscape != null)
                m_ScreenLandscape.SetActive(false);

            if (m_ScreenPortrait != null && m_ScreenLandscape != m_ScreenPortrait)
                m_ScreenPortrait.SetActive(false);
        }

        public void TurnOn()
        {
            // With no RotationManager instance, landscape is assumed.
            bool isLandscape = (RotationManager.Instance == null || RotationManager.Instance.isLandscape);

            GameObject screen0;
            GameObject screen1;

            if (isLandscape)
            {
                screen0 = m_ScreenLandscape;
                screen1 = m_ScreenPortrait;
            }
            else
            {
                screen0 = m_ScreenPortrait;
                screen1 = m_ScreenLandscape;
            }

            if (screen0 != null)
                screen0.SetActive(true);

            // If both fields hold the same object, it is left active rather than turned off right
            // after being turned on.
            if (screen1 != null && screen0 != screen1)
                screen1.SetActive(false);
        }
    }
    #endregion
}
