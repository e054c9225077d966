// Stand-in for the Unity engine: CollisionFlags (what a CharacterController move touched).
namespace UnityEngine
{
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4,
    }
}
