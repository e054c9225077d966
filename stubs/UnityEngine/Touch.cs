// Stand-in for the Unity engine: Touch, one finger on the screen (fed by the player through EngineLoop.SetTouches).
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }
}
