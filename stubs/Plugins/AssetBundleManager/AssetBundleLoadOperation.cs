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

    public abstract bool IsDone();
}
