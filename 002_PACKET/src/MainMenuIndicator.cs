/*
 * Adds tween effects to the shared indicator behaviour for the main menu. Its DoSomethingWhenShow
 * override replays the rotation tween from the start.
 */
using UnityEngine;

public class MainMenuIndicator : CommonIndicator 
{
    [SerializeField]
    private TweenRotation m_tweenObjectRotation;
    [SerializeField]
    private TweenPosition m_tweenLablePosition;
    [SerializeField]
    private TweenScale m_tweenLabelScale;

    protected override void Initialize()
    {
        base.Initialize();
    }

    public override void SetIndicator(string inTitle, _conditionChecker delConditionChecker)
    {
        base.SetIndicator(inTitle, delConditionChecker);
    }

    protected override void DoSomethingWhenShow()
    {
        m_tweenObjectRotation.ResetToBeginning();
        m_tweenObjectRotation.PlayForward();
    }

    public void StartLableEffect()
    {
        m_tweenLabelScale.enabled = true;
        m_tweenLablePosition.enabled = true;
    }

    /// <summary>
    /// Enabling shows the indicator. Disabling closes it and stops the label tweens that
    /// StartLableEffect turns on.
    /// </summary>
    void OnEnable()
    {
        Show();
    }



    void OnDisable()
    {
        Close();
        m_tweenLabelScale.enabled = false;
        m_tweenLablePosition.enabled = false;
    }
}
