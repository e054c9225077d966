// Stand-in for the Unity engine: Shader (a named blank asset; property names map to stable ids).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        public static int PropertyToID(string name)
        {
            if (name == null) name = "";
            int id;
            if (!s_ids.TryGetValue(name, out id))
            {
                id = s_ids.Count + 1;
                s_ids[name] = id;
            }
            return id;
        }

        internal static string IDToProperty(int id)
        {
            foreach (KeyValuePair<string, int> kv in s_ids)
            {
                if (kv.Value == id) return kv.Key;
            }
            return "";
        }

        // No shaders are built in here, so any name is found as a blank shader of that name.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            if (!s_shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                s_shaders[name] = s;
            }
            return s;
        }
    }
}
