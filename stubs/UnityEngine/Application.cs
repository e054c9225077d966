// Stand-in for the Unity engine: Application, facts about the running player and its folders.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return EngineLoop.Platform; }
        }

        public static string persistentDataPath
        {
            get { return EngineLoop.SaveFolder.Replace('\\', '/'); }
        }

        public static string dataPath
        {
            get { return EngineLoop.DataFolder.Replace('\\', '/'); }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(EngineLoop.SaveFolder, "TemporaryCache");
                Directory.CreateDirectory(path);
                return path.Replace('\\', '/');
            }
        }

        // The stand-in runs on this machine, which talks to the local servers.
        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        // The player's version (set by the start through EngineLoop.AppVersion).
        public static string version
        {
            get { return EngineLoop.AppVersion; }
        }

        public static int targetFrameRate { get; set; }

        public static bool runInBackground { get; set; }

        // No browser here: the address is only logged.
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            if (EngineLoop.QuitRequested)
            {
                return;
            }
            EngineLoop.Quit();
            EngineLoop.QuitRequested = true;
        }
    }
}
