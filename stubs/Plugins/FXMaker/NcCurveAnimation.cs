// Stand-in for FXMaker's NcCurveAnimation: an effect curve that runs for its delay and duration on frame time; animates nothing.
using UnityEngine;

public class NcCurveAnimation : MonoBehaviour
{
    public float m_fDelayTime = 0f;
    public float m_fDurationTime = 0.6f;

    private float startTime = -1f;

    void OnEnable()
    {
        ResetAnimation();
    }

    /// <summary>Starts the curve again from its beginning.</summary>
    public void ResetAnimation()
    {
        startTime = Time.time;
    }

    /// <summary>True once the delay and the duration have passed since the last start.</summary>
    public bool IsEndAnimation()
    {
        if (startTime < 0f)
        {
            return false;
        }
        return Time.time - startTime >= m_fDelayTime + m_fDurationTime;
    }
}
