// Stand-in for the Unity engine: Input, keys, mouse and touches as the player feeds them through EngineLoop.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's GetAxis, GetButton, GetMouseButton, GetMouseButtonUp, anyKey and inputString are
    /// absent from this stub.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> s_DownFrame = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> s_UpFrame = new Dictionary<KeyCode, int>();
        internal static Vector3 s_MousePosition;
        internal static Touch[] s_Touches;
        private static Touch[] s_FrameTouches = new Touch[0];

        internal static void Press(KeyCode key)
        {
            if (s_Held.Add(key))
            {
                s_DownFrame[key] = Time.frameCount + 1;
            }
        }

        internal static void Release(KeyCode key)
        {
            if (s_Held.Remove(key))
            {
                s_UpFrame[key] = Time.frameCount + 1;
            }
        }

        // Touches given by the player last for the one frame that follows.
        internal static void BeginFrame()
        {
            s_FrameTouches = s_Touches ?? new Touch[0];
            s_Touches = null;
        }

        internal static void ResetInput()
        {
            s_Held.Clear();
            s_DownFrame.Clear();
            s_UpFrame.Clear();
            s_MousePosition = Vector3.zero;
            s_Touches = null;
            s_FrameTouches = new Touch[0];
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            int f;
            return s_DownFrame.TryGetValue(key, out f) && f == Time.frameCount;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            int f;
            return s_UpFrame.TryGetValue(key, out f) && f == Time.frameCount;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        public static int touchCount
        {
            get { return s_FrameTouches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_FrameTouches[index];
        }
    }
}
