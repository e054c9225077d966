// Stand-in for the Unity engine: PlayMode (which states Animation.Play stops).
namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }
}
