// Stand-in for the Unity engine: SendMessageOptions, whether a message without a receiver is an error.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
