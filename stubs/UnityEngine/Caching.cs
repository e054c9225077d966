// Stand-in for the Unity engine: Caching, the downloaded asset bundle cache (a folder under persistentDataPath).
using System.IO;

namespace UnityEngine
{
    public static class Caching
    {
        internal static string Folder
        {
            get { return Path.Combine(EngineLoop.SaveFolder, "UnityCache"); }
        }

        public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;

        public static int expirationDelay { get; set; } = 150 * 24 * 60 * 60;

        /// <summary>
        /// This property starts false here. In Unity, cache compression is on by default.
        /// </summary>
        public static bool compressionEnabled { get; set; }

        public static bool ready
        {
            get { return true; }
        }

        public static long spaceOccupied
        {
            get
            {
                if (!Directory.Exists(Folder))
                {
                    return 0;
                }
                long total = 0;
                foreach (string f in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories))
                {
                    total += new FileInfo(f).Length;
                }
                return total;
            }
        }

        public static long spaceFree
        {
            get { return maximumAvailableDiskSpace - spaceOccupied; }
        }

        public static bool CleanCache()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
            return true;
        }
    }
}
