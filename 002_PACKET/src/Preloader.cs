using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Preloads actor and FX JSON into jRes's preload table, a frame at a time.
/// </summary>
public class Preloader
{
    private Dictionary<string, System.Action> _pending = new Dictionary<string, System.Action>();

    /// <summary>
    /// Loads the JSON at path as T (kept as preloaded) on the next frame.
    /// </summary>
    public IEnumerator LoadJsonAsync<T>(string path) where T : class, ISerializable, new()
    {
        if (_pending.ContainsKey(path))
        {
            yield break;
        }
        _pending[path] = () => { jRes.LoadJson<T>(path, false, true); };
        yield return null;

        System.Action load;
        if (_pending.TryGetValue(path, out load))
        {
            _pending.Remove(path);
            load();
        }
    }

    /// <summary>
    /// Finishes every preload still waiting, right now.
    /// </summary>
    public void WaitPreloading()
    {
        List<System.Action> loads = new List<System.Action>(_pending.Values);
        _pending.Clear();
        for (int i = 0; i < loads.Count; ++i)
        {
            loads[i]();
        }
    }
}
