// Stand-in for the Unity engine: Resources, assets loaded by path from the data folder (or blank/placeholder ones).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".json", ".xml", ".lua", ".csv", ".asset", "" };
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void ClearCache()
        {
            s_Cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            string key = systemTypeInstance.FullName + "|" + path;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null)
            {
                return cached;
            }
            Object asset = LoadAsset(path, systemTypeInstance);
            if (asset != null)
            {
                s_Cache[key] = asset;
            }
            return asset;
        }

        // Every asset of the type in a folder of the data folder (the text files there, as MoonSharp's Unity loader asks).
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var assets = new List<Object>();
            string folder = Path.Combine(EngineLoop.DataFolder, path.Replace('\\', '/').Trim('/'));
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    string rel = Path.Combine(path, Path.GetFileNameWithoutExtension(file));
                    Object asset = Load(rel, systemTypeInstance);
                    if (asset != null) assets.Add(asset);
                }
            }
            return assets.ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            // The load runs synchronously, so the request is already finished when it is returned;
            // in Unity the request completes over later frames.
            request.m_Asset = Load(path, type);
            request.Finish();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded and the operation is done at once; Unity frees the assets
            // nothing references any more and finishes asynchronously.
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // Only the cache entry is dropped, so the object itself lives on and a later Load
            // makes a new one; Unity unloads the asset's data from memory.
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_Cache))
            {
                if (ReferenceEquals(kv.Value, assetToUnload))
                {
                    s_Cache.Remove(kv.Key);
                }
            }
        }

        // The file under the data folder holding this asset path, if any.
        internal static string FindFile(string path)
        {
            string basePath = Path.Combine(EngineLoop.DataFolder, path.Replace('\\', '/').TrimStart('/'));
            foreach (string ext in s_TextExtensions)
            {
                if (File.Exists(basePath + ext))
                {
                    return basePath + ext;
                }
            }
            return null;
        }

        internal static string LastPart(string path)
        {
            string p = path.Replace('\\', '/').TrimEnd('/');
            return p.Substring(p.LastIndexOf('/') + 1);
        }

        // What the asset at this path is, for the type asked: a file's text, a data asset, a prefab placeholder or a blank.
        internal static Object LoadAsset(string path, Type type)
        {
            string name = LastPart(path);
            string file = FindFile(path);
            if (type == typeof(GameObject))
            {
                // Any path gives a placeholder prefab here, even one with no file behind it, where
                // Unity returns null for a path it cannot find.
                return Placeholders.MakePrefab(path);
            }
            if (type == typeof(TextAsset))
            {
                return file != null ? new TextAsset(name, File.ReadAllBytes(file)) : null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                Type dataType = type;
                if (type == typeof(Object))
                {
                    dataType = TypeLookup.ByName(name, typeof(ScriptableObject));
                }
                if (dataType != null && !dataType.IsAbstract)
                {
                    if (file == null)
                    {
                        return null;
                    }
                    ScriptableObject so = DataAsset.Read(dataType, File.ReadAllText(file));
                    so.name = name;
                    return so;
                }
                if (type == typeof(Object))
                {
                    return file != null ? (Object)new TextAsset(name, File.ReadAllBytes(file)) : Placeholders.MakePrefab(path);
                }
                return null;
            }
            if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null || typeof(Component).IsAssignableFrom(type))
            {
                // A component type gives null here; Unity returns that component from the prefab
                // stored at the path.
                return null;
            }
            // Any other type with a parameterless constructor comes back as a new blank object
            // named after the path, with or without a file; Unity returns null when no asset
            // exists there.
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }
    }
}
