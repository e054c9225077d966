// Stand-in for the Unity engine: Material (keeps the property values set on it; draws nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps float, color, vector and texture values by property name, plus a set of enabled
    /// keywords; the copy constructor duplicates every entry, and the integer-ID setters resolve
    /// the name through Shader.IDToProperty. GetColor falls back to a vector stored under the same
    /// name, and unset floats and colors read as zero.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            foreach (KeyValuePair<string, float> kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Color> kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Vector4> kv in source.m_Vectors) m_Vectors[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Texture> kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
            foreach (string k in source.m_Keywords) m_Keywords.Add(k);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        // The blank shader declares no properties, so a property exists once a value was set on it.
        public bool HasProperty(string name)
        {
            return m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name);
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToProperty(nameID), value); }
        public float GetFloat(string name)
        {
            float v;
            return m_Floats.TryGetValue(name, out v) ? v : 0f;
        }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.IDToProperty(nameID), value); }
        public Color GetColor(string name)
        {
            Color v;
            if (m_Colors.TryGetValue(name, out v)) return v;
            Vector4 vec;
            if (m_Vectors.TryGetValue(name, out vec)) return vec;
            return new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IDToProperty(nameID), value); }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IDToProperty(nameID), value); }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
    }
}
