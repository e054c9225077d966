// Stand-in for FXMaker's NcSpriteAnimation: steps a sprite-sheet frame index on frame time; draws nothing.
using UnityEngine;

public class NcSpriteAnimation : MonoBehaviour
{
    public float m_fDelayTime = 0f;
    public int m_nFrameCount = 1;
    public float m_fFps = 20f;
    public bool m_bLoop = true;

    private float startTime;

    /// <summary>The sheet frame shown now.</summary>
    public int CurrentFrame
    {
        get
        {
            float t = Time.time - startTime - m_fDelayTime;
            if (t < 0f || m_nFrameCount <= 1)
            {
                return 0;
            }
            int frame = (int)(t * m_fFps);
            return m_bLoop ? frame % m_nFrameCount : Mathf.Min(frame, m_nFrameCount - 1);
        }
    }

    void OnEnable()
    {
        ResetAnimation();
    }

    /// <summary>Starts again from the first frame.</summary>
    public void ResetAnimation()
    {
        startTime = Time.time;
    }
}
