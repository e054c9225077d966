// Stand-in for the Unity engine: Material (keeps the property values set on it; draws nothing).
using System.Collections.Generic;

namespace UnityEngine
{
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

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        // The blank shader declares no properties, so a property exists once a value was set on it.
        public bool HasProperty(string name)
        {
            return m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name);
        }
        public bool HasProperty(int nameID) { return HasProperty(Shader.IDToProperty(nameID)); }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToProperty(nameID), value); }
        public float GetFloat(string name)
        {
            float v;
            return m_Floats.TryGetValue(name, out v) ? v : 0f;
        }
        public float GetFloat(int nameID) { return GetFloat(Shader.IDToProperty(nameID)); }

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
        public Color GetColor(int nameID) { return GetColor(Shader.IDToProperty(nameID)); }

        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IDToProperty(nameID), value); }
        public Vector4 GetVector(string name)
        {
            Vector4 v;
            if (m_Vectors.TryGetValue(name, out v)) return v;
            Color c;
            if (m_Colors.TryGetValue(name, out c)) return c;
            return Vector4.zero;
        }
        public Vector4 GetVector(int nameID) { return GetVector(Shader.IDToProperty(nameID)); }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IDToProperty(nameID), value); }
        public Texture GetTexture(string name)
        {
            Texture t;
            return m_Textures.TryGetValue(name, out t) ? t : null;
        }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.IDToProperty(nameID)); }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
    }
}
