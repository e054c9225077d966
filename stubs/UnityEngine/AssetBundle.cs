// Stand-in for the Unity engine: AssetBundle. Bundles hold nothing of their own: their assets are looked up as Resources are.
using System;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal AssetBundle(string name)
        {
            this.name = name;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle(Path.GetFileName(path));
        }

        // "Assets/Resources/UI/X.prefab" and "UI/X" name the same asset.
        private static string AssetPath(string name)
        {
            string p = name.Replace('\\', '/');
            const string prefix = "assets/resources/";
            if (p.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                p = p.Substring(prefix.Length);
            }
            string ext = Path.GetExtension(p);
            if (ext == ".prefab" || ext == ".asset" || ext == ".mat" || ext == ".png")
            {
                p = p.Substring(0, p.Length - ext.Length);
            }
            return p;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            return Resources.Load(AssetPath(name), type);
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            // The asset is loaded and the request finished before it is returned. In Unity the
            // load runs in the background, and isDone can still be false.
            request.m_Asset = LoadAsset(name, type);
            request.Finish();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // The argument is ignored here. In Unity, passing true also destroys the objects
            // already loaded from the bundle.
            m_Destroyed = true;
        }
    }
}
