// Stand-in for the Unity engine: SceneManager. Scenes are not written: every scene loads blank.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;

        private sealed class SceneLoad : AsyncOperation
        {
            public string Name;
            public LoadSceneMode Mode;
            private int m_Frames;

            internal override void Advance()
            {
                // Loads on its second frame, as Unity's scene activation does.
                if (++m_Frames >= 2)
                {
                    Load(Name, Mode);
                    Finish();
                }
            }
        }

        private static readonly Dictionary<int, string> s_Loaded = new Dictionary<int, string>();
        private static int s_NextHandle;
        private static Scene s_Active;
        private static SceneLoad s_Pending;

        static SceneManager()
        {
            ResetScenes();
        }

        // As in the engine, raised once a scene has loaded (its objects are awake, none has started yet). Unity's
        // delegate type is UnityAction<Scene, LoadSceneMode>, of the same shape.
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static int ActiveHandle
        {
            get { return s_Active.m_Handle; }
        }

        internal static void ResetScenes()
        {
            s_Loaded.Clear();
            s_Pending = null;
            s_NextHandle = 0;
            s_Active = NewScene("Main");
        }

        private static Scene NewScene(string name)
        {
            Scene s = new Scene { m_Handle = ++s_NextHandle, m_Name = name };
            s_Loaded[s.m_Handle] = name;
            return s;
        }

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        // As in the engine, a plain LoadScene takes effect at the start of the next frame.
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_Pending = new SceneLoad { Name = sceneName, Mode = mode };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            SceneLoad op = new SceneLoad { Name = sceneName, Mode = LoadSceneMode.Single };
            EngineLoop.AddAsync(op);
            return op;
        }

        internal static void ProcessPendingLoad()
        {
            SceneLoad pending = s_Pending;
            if (pending == null)
            {
                return;
            }
            s_Pending = null;
            Load(pending.Name, pending.Mode);
            pending.Finish();
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                EngineLoop.UnloadScenes(h => h != DontDestroyOnLoadHandle);
                s_Loaded.Clear();
                s_Active = NewScene(name);
                Time.LevelLoaded();
                Loaded(s_Active, mode);
            }
            else
            {
                Loaded(NewScene(name), mode);
            }
        }

        private static void Loaded(Scene scene, LoadSceneMode mode)
        {
            Action<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null)
            {
                return;
            }
            // As in the engine, a handler that throws is logged and the others still run.
            foreach (Action<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(scene, mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
