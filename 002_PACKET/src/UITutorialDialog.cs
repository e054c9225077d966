using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial speech lines shown one after another at the bottom of the screen. Lines pushed
/// "none touch" close by themselves after CLOSE_DELAY seconds instead of waiting for a tap.
/// </summary>
public class UITutorialDialog : MonoBehaviour
{
    /// <summary>Seconds a line stays up (set from Lua).</summary>
    public static float CLOSE_DELAY = 2.0f;

    private static UITutorialDialog _instance;

    private struct DialogLine
    {
        public int dialogID;
        public float delay;
    }

    private readonly Queue<DialogLine> _queue = new Queue<DialogLine>();
    private UILabel _label;
    private GameObject _window;
    private bool _playing;
    private float _wait;
    private float _remain;

    public static UITutorialDialog Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
        _window = transform.Find("Dialog").gameObject;
        _label = transform.Find("Dialog/Label").GetComponent<UILabel>();
        _window.SetActive(false);
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>Queues a line that shows after the delay and closes by itself.</summary>
    public void PushTutorialDialogNoneTouch(int dialogID, float delay)
    {
        DialogLine line;
        line.dialogID = dialogID;
        line.delay = delay;
        _queue.Enqueue(line);
        if (!_playing)
        {
            Next();
        }
    }

    public bool IsPlayingTutorialDialog()
    {
        return _playing;
    }

    public void ClearTutorialDialog()
    {
        _queue.Clear();
        _playing = false;
        _window.SetActive(false);
    }

    private void Next()
    {
        if (_queue.Count == 0)
        {
            _playing = false;
            _window.SetActive(false);
            return;
        }

        DialogLine line = _queue.Dequeue();
        _playing = true;
        _wait = line.delay;
        _remain = CLOSE_DELAY;
        _label.text = TableManager.instance.GetStringData(string.Format("TutorialDialog_{0}", line.dialogID));
        _window.SetActive(_wait <= 0f);
    }

    void Update()
    {
        if (!_playing)
        {
            return;
        }

        if (_wait > 0f)
        {
            _wait -= Time.unscaledDeltaTime;
            if (_wait <= 0f)
            {
                _window.SetActive(true);
            }
            return;
        }

        _remain -= Time.unscaledDeltaTime;
        if (_remain <= 0f)
        {
            Next();
        }
    }
}
