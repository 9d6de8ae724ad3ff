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

        public bool isSupported { get { return true; } }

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

        internal Vector4 GetVector(int id)
        {
            Vector4 v;
            if (Vectors.TryGetValue(id, out v)) return v;
            Color c;
            if (Colors.TryGetValue(id, out c)) return new Vector4(c.r, c.g, c.b, c.a);
            float f;
            if (Floats.TryGetValue(id, out f)) return new Vector4(f, f, f, f);
            return Vector4.zero;
        }

        internal void SetColor(int id, Color c) { Colors[id] = c; Vectors.Remove(id); }

        internal Color GetColor(int id, Color fallback)
        {
            Color c;
            if (Colors.TryGetValue(id, out c)) return c;
            Vector4 v;
            if (Vectors.TryGetValue(id, out v)) return new Color(v.x, v.y, v.z, v.w);
            return fallback;
        }

        internal void SetTexture(int id, Texture t) { Textures[id] = t; }

        internal Texture GetTexture(int id)
        {
            Texture t;
            return Textures.TryGetValue(id, out t) ? t : null;
        }
    }

    public class Material : Object
    {
        private static readonly int s_colorId = Shader.PropertyToID("_Color");
        private static readonly int s_mainTexId = Shader.PropertyToID("_MainTex");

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

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public int renderQueue { get { return m_RenderQueue; } set { m_RenderQueue = value; } }

        public string[] shaderKeywords
        {
            get { return (string[])(m_ShaderKeywords ?? new string[0]).Clone(); }
            set { m_ShaderKeywords = value == null ? new string[0] : (string[])value.Clone(); }
        }

        public Color color { get { return GetColor(s_colorId); } set { SetColor(s_colorId, value); } }

        public Texture mainTexture { get { return GetTexture(s_mainTexId); } set { SetTexture(s_mainTexId, value); } }

        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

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

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { Values.SetColor(nameID, value); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Values.GetColor(nameID, nameID == s_colorId ? Color.white : new Color(0f, 0f, 0f, 0f)); }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { Values.SetVector(nameID, value); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return Values.GetVector(nameID); }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { Values.SetTexture(nameID, value); }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Values.GetTexture(nameID); }

        public void EnableKeyword(string keyword)
        {
            if (IsKeywordEnabled(keyword)) return;
            var list = new List<string>(m_ShaderKeywords ?? new string[0]);
            list.Add(keyword);
            m_ShaderKeywords = list.ToArray();
        }

        public void DisableKeyword(string keyword)
        {
            var list = new List<string>(m_ShaderKeywords ?? new string[0]);
            list.Remove(keyword);
            m_ShaderKeywords = list.ToArray();
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return m_ShaderKeywords != null && Array.IndexOf(m_ShaderKeywords, keyword) >= 0;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (ReferenceEquals(mat, null)) throw new ArgumentNullException("mat");
            Values.CopyFrom(mat.Values);
            m_ShaderKeywords = (string[])(mat.m_ShaderKeywords ?? new string[0]).Clone();
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderPropertyValues Values = new ShaderPropertyValues();

        public bool isEmpty { get { return Values.IsEmpty; } }

        public void Clear() { Values.Clear(); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { Values.SetFloat(nameID, value); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Values.GetFloat(nameID); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { Values.SetColor(nameID, value); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Values.GetColor(nameID, new Color(0f, 0f, 0f, 0f)); }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { Values.SetVector(nameID, value); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return Values.GetVector(nameID); }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { Values.SetTexture(nameID, value); }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Values.GetTexture(nameID); }

        public bool HasProperty(string name) { return Values.Has(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return Values.Has(nameID); }
        public bool HasFloat(int nameID) { return Values.Floats.ContainsKey(nameID); }
    }
}
