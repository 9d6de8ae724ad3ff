// Stand-in for UnityEngine.Material, Shader and MaterialPropertyBlock (Unity engine): named shader properties stored and read back, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly List<string> s_names = new List<string>();
        private static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();

        // Property names the shader declares. Null = unknown (a placeholder shader): every property is accepted.
        [SerializeField] private string[] m_Properties;

        static Shader()
        {
            EngineLoop.Resetting += () => { lock (s_found) s_found.Clear(); };
        }

        private Shader() { }

        // Ids are stable for the process, as in Unity.
        public static int PropertyToID(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            lock (s_ids)
            {
                int id;
                if (!s_ids.TryGetValue(name, out id))
                {
                    id = s_names.Count + 1;
                    s_ids[name] = id;
                    s_names.Add(name);
                }
                return id;
            }
        }

        internal static string IdToName(int id)
        {
            lock (s_ids)
            {
                return id >= 1 && id <= s_names.Count ? s_names[id - 1] : null;
            }
        }

        // No shader files exist, so any name gives a placeholder shader of that name (one per name).
        public static Shader Find(string name)
        {
            // Unity returns null for a name it has no shader for, so code that checks Find for
            // null never sees a missing shader here.
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_found)
            {
                Shader shader;
                if (!s_found.TryGetValue(name, out shader) || !shader)
                {
                    shader = new Shader();
                    shader.name = name;
                    s_found[name] = shader;
                }
                return shader;
            }
        }

        internal bool Declares(int id)
        {
            if (m_Properties == null) return true;
            string n = IdToName(id);
            return n != null && Array.IndexOf(m_Properties, n) >= 0;
        }
    }

    // Property values by id; shared by Material and MaterialPropertyBlock.
    [Serializable]
    internal sealed class ShaderPropertyValues
    {
        internal readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
        internal readonly Dictionary<int, Vector4> Vectors = new Dictionary<int, Vector4>();
        internal readonly Dictionary<int, Color> Colors = new Dictionary<int, Color>();
        internal readonly Dictionary<int, Texture> Textures = new Dictionary<int, Texture>();

        internal bool Has(int id)
        {
            return Floats.ContainsKey(id) || Vectors.ContainsKey(id) || Colors.ContainsKey(id) || Textures.ContainsKey(id);
        }

        internal bool IsEmpty { get { return Floats.Count == 0 && Vectors.Count == 0 && Colors.Count == 0 && Textures.Count == 0; } }

        internal void Clear()
        {
            Floats.Clear();
            Vectors.Clear();
            Colors.Clear();
            Textures.Clear();
        }

        internal void CopyFrom(ShaderPropertyValues other)
        {
            Clear();
            foreach (var kv in other.Floats) Floats[kv.Key] = kv.Value;
            foreach (var kv in other.Vectors) Vectors[kv.Key] = kv.Value;
            foreach (var kv in other.Colors) Colors[kv.Key] = kv.Value;
            foreach (var kv in other.Textures) Textures[kv.Key] = kv.Value;
        }

        internal void SetFloat(int id, float v) { Floats[id] = v; }

        internal float GetFloat(int id)
        {
            float f;
            if (Floats.TryGetValue(id, out f)) return f;
            Vector4 v;
            if (Vectors.TryGetValue(id, out v)) return v.x;
            Color c;
            if (Colors.TryGetValue(id, out c)) return c.r;
            return 0f;
        }

        internal void SetVector(int id, Vector4 v) { Vectors[id] = v; Colors.Remove(id); }

        internal void SetColor(int id, Color c) { Colors[id] = c; Vectors.Remove(id); }

        internal void SetTexture(int id, Texture t) { Textures[id] = t; }
    }

    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        [SerializeField] private int m_RenderQueue = -1;
        [SerializeField] private string[] m_ShaderKeywords = new string[0];
        private ShaderPropertyValues m_Values = new ShaderPropertyValues();

        // Blank placeholder (missing art): a material with a placeholder shader.
        public Material() : this(Shader.Find("Sprites/Default")) { }

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) throw new ArgumentNullException("source");
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            m_ShaderKeywords = (string[])(source.m_ShaderKeywords ?? new string[0]).Clone();
            m_Values.CopyFrom(source.Values);
            name = source.name;
        }

        private ShaderPropertyValues Values
        {
            get
            {
                if (m_Values == null) m_Values = new ShaderPropertyValues();
                return m_Values;
            }
        }

        // True when the material's shader has the property (a placeholder shader has all) or a value was set.
        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }

        public bool HasProperty(int nameID)
        {
            if (Values.Has(nameID)) return true;
            return m_Shader && m_Shader.Declares(nameID);
        }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { Values.SetFloat(nameID, value); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Values.GetFloat(nameID); }

        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }

        public void SetColor(int nameID, Color value) { Values.SetColor(nameID, value); }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { Values.SetVector(nameID, value); }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { Values.SetTexture(nameID, value); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderPropertyValues Values = new ShaderPropertyValues();

        public bool isEmpty { get { return Values.IsEmpty; } }

        public void Clear() { Values.Clear(); }

        public void SetFloat(int nameID, float value) { Values.SetFloat(nameID, value); }
        public float GetFloat(int nameID) { return Values.GetFloat(nameID); }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { Values.SetColor(nameID, value); }

        public void SetVector(int nameID, Vector4 value) { Values.SetVector(nameID, value); }
    }
}
