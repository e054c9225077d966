// Stand-in for the Unity engine: the player loop. Not Unity API: the start program and tests drive frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private struct PendingDestroy
        {
            public Object Target;
            public float Time;
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
            public float Rate;
        }

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
        private static readonly List<AsyncOperation> s_AsyncOps = new List<AsyncOperation>();

        /// <summary>Game time that passes each frame, in seconds (before Time.timeScale).</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>The platform Application.platform reports.</summary>
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;

        /// <summary>The version Application.version reports.</summary>
        public static string AppVersion = "1.0.0";

        /// <summary>Where Debug.Log* writes; null means the console (Console.Out at the time of writing).</summary>
        public static TextWriter LogWriter;

        /// <summary>Errors and exceptions logged since the last Reset.</summary>
        public static int ErrorCount;

        /// <summary>The exceptions logged since the last Reset (most recent last).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>
        /// Called with each placeholder prefab as it is made (its path, the prefab, its script added), before any copy
        /// of it is made: the player's part gives it the children and inspector data its code does not grow.
        /// </summary>
        public static Action<string, GameObject> PrefabMade;

        /// <summary>True once Application.Quit was called.</summary>
        public static bool QuitRequested;

        private static int s_Downloads;
        private static readonly System.Threading.SemaphoreSlim s_DownloadSignal = new System.Threading.SemaphoreSlim(0);

        internal static string DataFolder = "Resources";
        internal static string SaveFolder = "save";
        internal static bool InEndOfFrame;

        /// <summary>Sets where Resources reads from and where persistentDataPath (PlayerPrefs, downloads) lives.</summary>
        public static void Init(string dataFolder, string saveFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            SaveFolder = Path.GetFullPath(saveFolder);
            Directory.CreateDirectory(SaveFolder);
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !QuitRequested; i++)
            {
                RunFrame();
            }
        }

        public static void RunFrame()
        {
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            // Game time moves by the fixed FrameStep each frame, whatever real time passed, unlike
            // Unity, where deltaTime follows the measured length of the frame.
            Time.BeginFrame(FrameStep);
            Input.BeginFrame();
            AdvanceAsync();
            RunStarts();

            // FixedUpdate as many times as fixed steps fit in the game time passed.
            float dt = Time.deltaTime;
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixed();
                CallAll("FixedUpdate");
            }
            Time.EndFixed(dt);

            CallAll("Update");
            RunInvokes();
            RunCoroutines(Coroutine.Wait.NextFrame);
            CallAll("LateUpdate");

            InEndOfFrame = true;
            RunCoroutines(Coroutine.Wait.EndOfFrame);
            InEndOfFrame = false;

            // Pending destroys run only here, after the end-of-frame coroutines, unlike Unity,
            // which finishes them after the Update loop and before rendering, so before
            // WaitForEndOfFrame resumes.
            RunDestroys();
            Compact();
            PaceForDownloads(clock);
        }

        // While a download is in flight, a frame lasts at least its game time in real time (or until the download ends),
        // so waits and timeouts counted in frames give the network a real chance.
        private static void PaceForDownloads(System.Diagnostics.Stopwatch clock)
        {
            int left = (int)(FrameStep * 1000f - clock.ElapsedMilliseconds);
            if (System.Threading.Volatile.Read(ref s_Downloads) > 0 && left > 0)
            {
                s_DownloadSignal.Wait(left);
            }
        }

        internal static void DownloadStarted()
        {
            System.Threading.Interlocked.Increment(ref s_Downloads);
        }

        internal static void DownloadEnded()
        {
            System.Threading.Interlocked.Decrement(ref s_Downloads);
            s_DownloadSignal.Release();
        }

        /// <summary>Destroys every object and clears scenes, timers and input, so a test starts clean.</summary>
        public static void Reset()
        {
            // Again while a script's OnDestroy made new objects (a singleton asked for after its own destruction):
            // those would otherwise outlive the reset unseen, still held by the singleton's static.
            GameObject[] roots;
            while ((roots = s_Objects.FindAll(go => !go.m_Destroyed && go.transform.m_Parent == null).ToArray()).Length > 0)
            {
                foreach (GameObject go in roots)
                {
                    DestroyNow(go);
                }
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_AsyncOps.Clear();
            Resources.ClearCache();
            SceneManagement.SceneManager.ResetScenes();
            Time.ResetTime();
            Input.ResetInput();
            ErrorCount = 0;
            Exceptions.Clear();
            QuitRequested = false;
            Time.timeScale = 1f;
        }

        /// <summary>Sends OnApplicationQuit to every running script.</summary>
        public static void Quit()
        {
            CallAllWith("OnApplicationQuit", null);
        }

        // ---- input from the player ----

        public static void PressKey(KeyCode key) { Input.Press(key); }
        public static void ReleaseKey(KeyCode key) { Input.Release(key); }
        public static void SetMousePosition(Vector3 position) { Input.s_MousePosition = position; }
        public static void PressMouse(int button) { Input.Press(KeyCode.Mouse0 + button); }
        public static void ReleaseMouse(int button) { Input.Release(KeyCode.Mouse0 + button); }
        public static void SetTouches(params Touch[] touches) { Input.s_Touches = touches ?? new Touch[0]; }

        /// <summary>Whether the object is a placeholder for an unwritten prefab or scene object (see Placeholders),
        /// so stand-in libraries can give it what its prefab would have held.</summary>
        public static bool IsPlaceholder(GameObject go)
        {
            return go != null && go.m_IsPlaceholder;
        }

        // ---- registries ----

        internal static void RegisterObject(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && !go.m_IsAsset)
                {
                    yield return go;
                }
            }
        }

        internal static GameObject FindRoot(string name)
        {
            foreach (GameObject go in s_Objects)
            {
                if (!go.m_Destroyed && !go.m_IsAsset && go.transform.m_Parent == null && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        // GameObject.Find: a plain name matches any active object; a path goes from a root down.
        internal static GameObject FindByPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (path.IndexOf('/') < 0)
            {
                foreach (GameObject go in s_Objects)
                {
                    if (!go.m_Destroyed && !go.m_IsAsset && go.name == path && go.activeInHierarchy)
                    {
                        return go;
                    }
                }
                return null;
            }
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in s_Objects)
            {
                if (root.m_Destroyed || root.m_IsAsset || root.transform.m_Parent != null || root.name != parts[0])
                {
                    continue;
                }
                Transform t = root.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    Transform next = null;
                    foreach (Transform c in t.m_Children)
                    {
                        if (c.name == parts[i] && !c.m_Destroyed)
                        {
                            next = c;
                            break;
                        }
                    }
                    t = next;
                }
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // ---- active state ----

        // After an object's active state or parent changed: wake, enable or disable the scripts under it.
        internal static void RefreshActive(GameObject go)
        {
            if (go.m_IsAsset || go.m_Destroyed)
            {
                return;
            }
            bool live = go.IsLive;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                {
                    continue;
                }
                if (live)
                {
                    if (!go.IsLive)
                    {
                        break;
                    }
                    mb.EngineAwake();
                    if (mb.enabled && go.IsLive && !mb.m_Destroyed)
                    {
                        mb.EngineEnable();
                    }
                }
                else
                {
                    mb.EngineDisable();
                    StopAllCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf || !live)
                {
                    RefreshActive(child.m_GameObject);
                }
            }
        }

        // ---- calling scripts ----

        private static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (!mb.m_Started && !mb.m_Destroyed && mb.enabled && mb.m_GameObject.IsLive)
                    {
                        any = true;
                        mb.EngineStart();
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        private static void CallAll(string method)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || mb.m_Destroyed || !mb.enabled || !mb.m_GameObject.IsLive)
                {
                    continue;
                }
                System.Reflection.MethodInfo m = Lifecycle.Find(mb.GetType(), method, 0);
                if (m != null)
                {
                    Lifecycle.Invoke(m, mb, null);
                }
            }
        }

        private static void CallAllWith(string method, object arg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_GameObject.IsLive)
                {
                    continue;
                }
                System.Reflection.MethodInfo m = Lifecycle.FindForMessage(mb.GetType(), method, arg != null);
                if (m != null)
                {
                    Lifecycle.Invoke(m, mb, m.GetParameters().Length == 1 ? new object[] { arg } : null);
                }
            }
        }

        // ---- coroutines ----

        internal static void StartCoroutine(Coroutine c)
        {
            c.Step();
            if (!c.m_Done)
            {
                s_Coroutines.Add(c);
            }
        }

        private static void RunCoroutines(Coroutine.Wait phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.IsLive)
                {
                    c.m_Done = true;
                    continue;
                }
                if (c.IsReady(phase))
                {
                    c.Step();
                }
            }
            s_Coroutines.RemoveAll(x => x.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine coroutine, string methodName)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (c.m_Owner != owner)
                {
                    continue;
                }
                if ((coroutine != null && c == coroutine) || (methodName != null && c.m_MethodName == methodName))
                {
                    c.m_Done = true;
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (ReferenceEquals(c.m_Owner, owner))
                {
                    c.m_Done = true;
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Target = target, Method = method, Due = Time.time + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_Invokes.RemoveAll(e => ReferenceEquals(e.Target, target) && (method == null || e.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e))
                {
                    continue;
                }
                if (e.Target.m_Destroyed)
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                if (Time.time + 1e-5f < e.Due)
                {
                    continue;
                }
                if (e.Rate > 0f)
                {
                    e.Due += e.Rate;
                }
                else
                {
                    s_Invokes.Remove(e);
                }
                System.Reflection.MethodInfo m = Lifecycle.Find(e.Target.GetType(), e.Method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                Lifecycle.Invoke(m, e.Target, null);
            }
        }

        // ---- async operations (scene and resource loads) ----

        internal static void AddAsync(AsyncOperation op)
        {
            s_AsyncOps.Add(op);
        }

        private static void AdvanceAsync()
        {
            foreach (AsyncOperation op in s_AsyncOps.ToArray())
            {
                op.Advance();
            }
            s_AsyncOps.RemoveAll(op => op.isDone);
            SceneManagement.SceneManager.ProcessPendingLoad();
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new PendingDestroy { Target = obj, Time = Time.time + Mathf.Max(0f, t) });
        }

        private static void RunDestroys()
        {
            if (s_Destroys.Count == 0)
            {
                return;
            }
            // As in the engine, what an OnDestroy destroys goes in the same pass.
            PendingDestroy[] due;
            while ((due = s_Destroys.FindAll(d => d.Time <= Time.time + 1e-5f).ToArray()).Length > 0)
            {
                s_Destroys.RemoveAll(d => d.Time <= Time.time + 1e-5f);
                foreach (PendingDestroy d in due)
                {
                    DestroyNow(d.Target);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null))
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null)
                        {
                            mb.EngineDisable();
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null)
                        {
                            EndBehaviour(mb);
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components)
                    {
                        c.m_Destroyed = true;
                    }
                    g.m_Destroyed = true;
                }
                Transform t = go.transform;
                if (t.m_Parent != null)
                {
                    // by reference: marked destroyed, t Equals any other destroyed sibling (Object.Equals, as the engine), so List.Remove could take that one
                    t.m_Parent.m_Children.RemoveAll(c => ReferenceEquals(c, t));
                }
                return;
            }
            Component comp = obj as Component;
            if (!ReferenceEquals(comp, null))
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    mb.EngineDisable();
                    EndBehaviour(mb);
                }
                comp.m_Destroyed = true;
                if (comp.m_GameObject != null)
                {
                    comp.m_GameObject.m_Components.Remove(comp);
                }
                return;
            }
            if (obj is ScriptableObject)
            {
                Lifecycle.Call(obj, "OnDisable");
                Lifecycle.Call(obj, "OnDestroy");
            }
            obj.m_Destroyed = true;
        }

        private static void EndBehaviour(MonoBehaviour mb)
        {
            StopAllCoroutines(mb);
            CancelInvoke(mb, null);
            if (mb.m_Awoken && !mb.m_Destroyed)
            {
                Lifecycle.Call(mb, "OnDestroy");
            }
            mb.m_Destroyed = true;
        }

        private static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children)
            {
                Collect(child.m_GameObject, list);
            }
        }

        // Destroys the objects of the scenes being unloaded (all but those kept by DontDestroyOnLoad).
        internal static void UnloadScenes(Predicate<int> sceneUnloads)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && !go.m_IsAsset && go.transform.m_Parent == null && sceneUnloads(go.m_SceneHandle))
                {
                    DestroyNow(go);
                }
            }
            Compact();
        }

        private static void Compact()
        {
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }
    }
}
