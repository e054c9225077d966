// Stand-in for the Unity AssetBundle Manager sample: a load that a coroutine can yield on until it is done.
using System.Collections;

public abstract class AssetBundleLoadOperation : IEnumerator
{
    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        return !IsDone();
    }

    public void Reset()
    {
    }

    /// <summary>Advances the load; false once there is nothing left to do.</summary>
    public abstract bool Update();

    public abstract bool IsDone();
}
