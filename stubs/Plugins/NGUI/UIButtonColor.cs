// Stand-in for NGUI: UIButtonColor, tints the target widget by button state (normal, pressed, disabled; nothing hovers here).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public GameObject tweenTarget;
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    protected State mState = State.Normal;
    Color mDefaultColor = Color.white;
    bool mInitDone;

    // The target widget's colour at rest.
    public Color defaultColor
    {
        get
        {
            Init();
            return mDefaultColor;
        }
        set
        {
            Init();
            mDefaultColor = value;
        }
    }

    public State state
    {
        get { return mState; }
        set { SetState(value, false); }
    }

    protected virtual void Awake()
    {
        Init();
    }

    void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        UIWidget w = NGUITools.Existing<UIWidget>(tweenTarget);
        if (w != null) mDefaultColor = w.color;
    }

    public virtual void SetState(State state, bool instant)
    {
        Init();
        mState = state;
        UpdateColor(instant);
    }

    // Applies the colour of the current state to the target widget (at once: nothing animates here).
    public void UpdateColor(bool instant)
    {
        Init();
        if (tweenTarget == null) return;
        UIWidget w = NGUITools.Existing<UIWidget>(tweenTarget);
        if (w == null) return;
        switch (mState)
        {
            case State.Pressed: w.color = pressed; break;
            case State.Disabled: w.color = disabledColor; break;
            default: w.color = mDefaultColor; break;
        }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (mState == State.Disabled || !enabled) return;
        SetState(isPressed ? State.Pressed : State.Normal, false);
    }
}
