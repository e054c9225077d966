// Stand-in for the Debug Drawing Extension: gizmo lines are not drawn here.
using UnityEngine;

public static class DebugExtension
{
    /// <summary>Would draw a capsule between two points in the scene view; draws nothing.</summary>
    public static void DrawCapsule(Vector3 start, Vector3 end, Color color, float radius)
    {
    }
}
