// Stand-in for Easy Movie Texture's MediaPlayerCtrl: plays no picture or sound; a movie that is not looped ends on the frame after it starts and reports OnEnd.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public delegate void VideoEnd();

    public string m_strFileName;
    public bool m_bLoop;
    public bool m_bAutoPlay = true;

    public VideoEnd OnEnd;

    private bool playing;

    void OnEnable()
    {
        if (m_bAutoPlay)
        {
            Play();
        }
    }

    void OnDisable()
    {
        playing = false;
    }

    // No sound plays, so the volume is not kept.
    public void SetVolume(float fVolume)
    {
    }

    /// <summary>Starts the movie. There is no picture to show: a looped movie plays on, any other ends on the next frame.</summary>
    public void Play()
    {
        playing = true;
    }

    void Update()
    {
        if (!playing || m_bLoop)
        {
            return;
        }
        playing = false;
        if (OnEnd != null)
        {
            OnEnd();
        }
    }
}
