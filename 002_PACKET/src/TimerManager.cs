using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's clock: callback timers driven from GameManager.LateUpdate, the game time scale and
/// pause, and the server's wall-clock time.
/// </summary>
public class TimerManager
{
    /// <summary>
    /// SCALED timers run on game time and stop while paused; UNSCALED ignore the time scale but
    /// stop while paused; ALWAYS timers run on real time no matter what, and survive ClearTimer.
    /// </summary>
    public enum TimerType
    {
        SCALED_TIMER,
        UNSCALED_TIMER,
        ALWAYS_TIMER,
    }

    public delegate void TimerCallback(int timerId, object obj);

    /// <summary>
    /// This frame's game time, for code that is handed a clock instead of reading Time.
    /// </summary>
    public class GameClock
    {
        public float deltaTime { get { return Time.deltaTime; } }
        public float time { get { return Time.time; } }
    }

    private class Timer
    {
        public int id;
        public TimerType type;
        public float interval;
        public float remain;
        public bool repeat;
        public bool fireFirst;
        public TimerCallback callback;
        public object param;
        public bool removed;
    }

    private static TimerManager _instance;

    public static TimerManager instance
    {
        get
        {
            if (_instance == null)
                _instance = new TimerManager();
            return _instance;
        }
    }

    private readonly List<Timer> _timers = new List<Timer>();
    private int _nextId = 1;

    private float _timeScale = 1f;
    private float _baseTimeScale = 1f;
    private bool _pauseTime = false;

    // Server time = the last time the server sent + real time elapsed since then.
    private DateTime _serverTimeAtSync = DateTime.Now;
    private readonly Stopwatch _sinceSync = Stopwatch.StartNew();

    private readonly GameClock _scaledTime = new GameClock();

    public GameClock scaledTime
    {
        get { return _scaledTime; }
    }

    /// <summary>
    /// The game's time scale (slow motion, scenario pause); multiplied by baseTimeScale into Time.timeScale.
    /// </summary>
    public float timeScale
    {
        get { return _timeScale; }
        set
        {
            _timeScale = value;
            ApplyTimeScale();
        }
    }

    /// <summary>
    /// The overall speed set by the cheat command; 1 in normal play.
    /// </summary>
    public float baseTimeScale
    {
        get { return _baseTimeScale; }
        set
        {
            _baseTimeScale = value;
            ApplyTimeScale();
        }
    }

    /// <summary>
    /// While set, game time stands still (Time.timeScale 0) and SCALED and UNSCALED timers wait.
    /// </summary>
    public bool pauseTime
    {
        get { return _pauseTime; }
        set
        {
            _pauseTime = value;
            ApplyTimeScale();
        }
    }

    private void ApplyTimeScale()
    {
        Time.timeScale = _pauseTime ? 0f : Mathf.Max(0f, _baseTimeScale * _timeScale);
    }

    public void Init()
    {
        _timers.Clear();
        _timeScale = 1f;
        _pauseTime = false;
        ApplyTimeScale();
    }

    public void Dispose()
    {
        ClearAllTimer();
        _timeScale = 1f;
        _baseTimeScale = 1f;
        _pauseTime = false;
        ApplyTimeScale();
    }

    public void ResetTimeScale()
    {
        timeScale = 1f;
    }

    public float GetUnscaledDeltaTime()
    {
        return Time.unscaledDeltaTime;
    }

    /// <summary>
    /// Starts a timer and returns its id (never -1, which callers use for "no timer"). The callback
    /// runs every 'interval' seconds if 'repeat', else once; with 'fireFirst' it also runs at the
    /// next update, before the first interval.
    /// </summary>
    public int AddTimer(TimerType type, bool fireFirst, float interval, bool repeat, TimerCallback callback, object param = null)
    {
        Timer timer = new Timer();
        timer.id = _nextId++;
        timer.type = type;
        timer.interval = interval;
        timer.remain = interval;
        timer.repeat = repeat;
        timer.fireFirst = fireFirst;
        timer.callback = callback;
        timer.param = param;
        _timers.Add(timer);
        return timer.id;
    }

    public void RemoveTimer(int timerId)
    {
        for (int i = _timers.Count - 1; i >= 0; --i)
        {
            if (_timers[i].id == timerId)
            {
                _timers[i].removed = true;
                _timers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Seconds left until the timer next fires; 0 for an unknown timer.
    /// </summary>
    public float GetEndTime(int timerId)
    {
        Timer timer = Find(timerId);
        return timer != null ? Mathf.Max(0f, timer.remain) : 0f;
    }

    /// <summary>
    /// Pushes the timer's next firing back by 'time' seconds.
    /// </summary>
    public void AddEndTime(int timerId, float time)
    {
        Timer timer = Find(timerId);
        if (timer != null)
            timer.remain += time;
    }

    /// <summary>
    /// Drops the timers of the current mode; ALWAYS timers stay.
    /// </summary>
    public void ClearTimer()
    {
        for (int i = _timers.Count - 1; i >= 0; --i)
        {
            if (_timers[i].type != TimerType.ALWAYS_TIMER)
            {
                _timers[i].removed = true;
                _timers.RemoveAt(i);
            }
        }
    }

    public void ClearAllTimer()
    {
        for (int i = 0; i < _timers.Count; ++i)
            _timers[i].removed = true;
        _timers.Clear();
    }

    private Timer Find(int timerId)
    {
        for (int i = 0; i < _timers.Count; ++i)
        {
            if (_timers[i].id == timerId)
                return _timers[i];
        }
        return null;
    }

    /// <summary>
    /// Runs due timers. A callback may add or remove timers, its own included.
    /// </summary>
    public void Update()
    {
        Timer[] current = _timers.ToArray();
        for (int i = 0; i < current.Length; ++i)
        {
            Timer timer = current[i];
            if (timer.removed)
                continue;

            float delta;
            switch (timer.type)
            {
                case TimerType.SCALED_TIMER:
                    if (_pauseTime)
                        continue;
                    delta = Time.deltaTime;
                    break;
                case TimerType.UNSCALED_TIMER:
                    if (_pauseTime)
                        continue;
                    delta = Time.unscaledDeltaTime;
                    break;
                default:
                    delta = Time.unscaledDeltaTime;
                    break;
            }

            if (timer.fireFirst)
            {
                timer.fireFirst = false;
                Fire(timer);
                if (timer.removed)
                    continue;
            }

            timer.remain -= delta;
            // A small tolerance, so a timer due exactly now is not held a frame by rounding.
            if (timer.remain > 1E-04f)
                continue;

            if (timer.repeat)
                timer.remain = timer.interval > 0f ? timer.remain + timer.interval : timer.interval;
            else
                RemoveTimer(timer.id);

            Fire(timer);
        }
    }

    private void Fire(Timer timer)
    {
        if (timer.callback != null)
            timer.callback(timer.id, timer.param);
    }

    /// <summary>
    /// Takes the server's current time, as sent at login ("yyyy-MM-dd HH:mm:ss" or any form
    /// DateTime reads). Text that is not a time leaves the clock as it was.
    /// </summary>
    public void SetServerTime(string serverTime)
    {
        DateTime parsed;
        if (string.IsNullOrEmpty(serverTime)
            || !DateTime.TryParse(serverTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
        {
            GLog.Debug.LogWarning("TimerManager.SetServerTime: not a time: " + serverTime);
            return;
        }

        _serverTimeAtSync = parsed;
        _sinceSync.Reset();
        _sinceSync.Start();
    }

    /// <summary>
    /// The server's current time; until the server has sent one, this machine's local time.
    /// </summary>
    public DateTime GetServerTime()
    {
        return _serverTimeAtSync.AddTicks(_sinceSync.Elapsed.Ticks);
    }
}
