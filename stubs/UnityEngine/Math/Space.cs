// Stand-in for the Unity engine: Space (Transform.Translate/Rotate frame).
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }
}
