// Stand-in for Unity's serialized asset loading (Unity engine): reads the game's data as JSON files under the repository's Assets/ folder.
//
// Asset JSON format (one file per asset, `Assets/<path>.json`; Resources.Load(p) reads `Assets/Resources/<p>.json`):
//
//   ScriptableObject (or any other UnityEngine.Object type):
//       {"type": "Full.Type.Name", "<field>": value, ...}
//     The asset's name is the file name unless a "name" key is given.
//
//   Prefab (GameObject asset):
//       {"prefab": {"name": "Root", "active": true, "tag": "Untagged", "layer": 0,
//                   "components": [{"type": "Full.Type.Name", "<field>": value, ...}, ...],
//                   "children": [ {...same shape...}, ... ]}}
//     Transform is implicit. A component entry of type "UnityEngine.Transform" or "UnityEngine.RectTransform"
//     sets the transform's values (e.g. "localPosition", "anchoredPosition", "sizeDelta"); RectTransform
//     replaces the plain Transform.
//
//   Placeholder art: {"$blank": "Sprite"} as a whole file gives a blank object of that type.
//
// A game class field the data leave out gets Unity's default: "" for a string, an empty array or list, a
// default instance of a [Serializable] class; references stay null.
// Field values: the fields filled are those Unity serializes (public instance fields and [SerializeField]
// ones); a key naming no such field sets a public settable property of that name (engine stand-in state
// such as Image.sprite, Text.text, Behaviour.enabled). Values:
//   numbers / strings / bools; enums by name (or number); [Serializable] classes/structs as objects;
//   arrays and List<T> as arrays; Vector2/3/4 {"x":..,"y":..,"z":..,"w":..}; Quaternion {"x","y","z","w"}
//   or Euler angles {"x","y","z"}; Color {"r","g","b","a"(default 1)}; Color32 likewise in 0..255;
//   Rect {"x","y","width","height"}; Bounds {"center":{..},"size":{..}};
//   a field of an abstract/interface type may take {"type": "Concrete.Type", ...};
//   where a class has a field called "type", write the class as "$type" and the field as "type";
//   references to UnityEngine.Object:
//     {"$asset": "path/under/Assets/without/.json"}  another asset; a prefab used where a Component type
//                                                     is expected gives that component of the prefab root;
//     {"$ref": "Child/Path", "$component": "TypeName"} an object inside the same prefab ("" = the root),
//                                                     the component named, else the one the field's type asks for;
//     {"$blank": "Sprite", "name": "x"}               a blank placeholder of that type (missing art);
//     null.
// Loaded assets are cached by path: the same path gives the same object until EngineLoop.Reset().
// Assets get no messages (Awake etc.); Instantiate makes live copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class AssetStore
    {
        private static string s_Root;
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> s_Blanks = new Dictionary<string, Object>();

        // The Assets folder: env GAME_ASSETS (the folder itself or its parent), else the first folder holding
        // `Assets/` walking up from the current directory, then from the program's directory.
        internal static string AssetsRoot
        {
            get
            {
                if (s_Root != null) return s_Root;
                string env = Environment.GetEnvironmentVariable("GAME_ASSETS");
                if (!string.IsNullOrEmpty(env))
                {
                    s_Root = Directory.Exists(Path.Combine(env, "Assets")) ? Path.Combine(env, "Assets") : env;
                    return s_Root;
                }
                s_Root = FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory)
                    ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
                return s_Root;
            }
        }

        private static string FindUp(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Assets");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        internal static void Clear()
        {
            s_Cache.Clear();
            s_Blanks.Clear();
        }

        internal static string Normalize(string path)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (path.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase)) path = path.Substring("Assets/".Length);
            if (path.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) path = path.Substring(0, path.Length - 5);
            return path;
        }

        // The asset at `Assets/<path>.json`, or null if there is none.
        internal static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = Normalize(path);
            Object cached;
            if (s_Cache.TryGetValue(key, out cached))
            {
                if (cached != null) return cached;
                s_Cache.Remove(key);
            }
            string file = FindFile(key + ".json");
            if (file == null) return null;
            JToken json;
            try
            {
                json = JToken.Parse(File.ReadAllText(file));
            }
            catch (Exception e)
            {
                Debug.LogError("Asset " + key + ": invalid JSON: " + e.Message);
                return null;
            }
            string name = key.Substring(key.LastIndexOf('/') + 1);
            return Parse(json, name, key, p => Load(p), obj => s_Cache[key] = obj);
        }

        // Exact path first, else a case-insensitive match per folder level (Unity's lookups ignore case).
        private static string FindFile(string relative)
        {
            string exact = Path.Combine(AssetsRoot, relative);
            if (File.Exists(exact)) return exact;
            string current = AssetsRoot;
            string[] parts = relative.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(current)) return null;
                string match = null;
                IEnumerable<string> entries = i == parts.Length - 1 ? Directory.EnumerateFiles(current) : Directory.EnumerateDirectories(current);
                foreach (string entry in entries)
                {
                    if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        match = entry;
                        break;
                    }
                }
                if (match == null) return null;
                current = match;
            }
            return current;
        }

        // A blank placeholder of an art type (Sprite, AudioClip, Material...), one per type and name.
        internal static Object Blank(Type type, string name)
        {
            string key = type.FullName + "|" + name;
            Object blank;
            if (s_Blanks.TryGetValue(key, out blank) && blank != null) return blank;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name, type == typeof(RectTransform), true);
                blank = type == typeof(GameObject) ? go : (Object)go.AddComponent(type);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                blank = ScriptableObject.CreateRaw(type);
            }
            else
            {
                blank = (Object)SerializedFields.CreateInstance(type);
            }
            if (blank == null) return null;
            blank.m_Name = name;
            s_Blanks[key] = blank;
            return blank;
        }

        // True for art-like asset types (not GameObject, Component or ScriptableObject).
        internal static bool IsArtType(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && type != typeof(GameObject)
                && !typeof(Component).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type)
                && !type.IsAbstract && type != typeof(AssetBundle);
        }

        // Gives `obj` as the type a caller asks for (a prefab as one of its root's components, etc.).
        internal static Object Adapt(Object obj, Type type)
        {
            if (obj == null || type == null || type.IsInstanceOfType(obj)) return obj;
            GameObject go = obj as GameObject;
            if (go != null && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
            {
                return go.GetComponent(type);
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (type == typeof(GameObject)) return c.m_GameObject;
                if (typeof(Component).IsAssignableFrom(type) || type.IsInterface) return c.m_GameObject.GetComponent(type);
            }
            return null;
        }

        // ---- parsing ----

        private sealed class Context
        {
            public string AssetPath;
            public GameObject PrefabRoot;
            public Func<string, Object> ResolveAsset;
            public readonly List<KeyValuePair<object, JObject>> Pending = new List<KeyValuePair<object, JObject>>();
        }

        // Builds the asset described by `json`. `register` is called with the object before its fields are
        // filled, so that assets referring back to it find it.
        internal static Object Parse(JToken json, string name, string assetPath, Func<string, Object> resolveAsset, Action<Object> register)
        {
            var obj = json as JObject;
            if (obj == null)
            {
                Debug.LogError("Asset " + assetPath + ": expected a JSON object.");
                return null;
            }
            var ctx = new Context { AssetPath = assetPath, ResolveAsset = resolveAsset };
            JToken prefab;
            if (obj.TryGetValue("prefab", out prefab))
            {
                GameObject root = BuildNode(prefab as JObject, null, ctx, name);
                ctx.PrefabRoot = root;
                if (register != null) register(root);
                foreach (KeyValuePair<object, JObject> pair in ctx.Pending) Fill(pair.Key, pair.Value, ctx, true);
                return root;
            }
            JToken blank;
            if (obj.TryGetValue("$blank", out blank))
            {
                Type blankType = TypeIndex.Find((string)blank, typeof(Object));
                if (blankType == null)
                {
                    Debug.LogError("Asset " + assetPath + ": unknown type " + blank);
                    return null;
                }
                Object b = Blank(blankType, (string)obj["name"] ?? name);
                if (register != null) register(b);
                return b;
            }
            JToken typeToken = TypeKey(obj);
            if (typeToken == null)
            {
                Debug.LogError("Asset " + assetPath + ": needs a \"type\" or \"prefab\" key.");
                return null;
            }
            Type type = TypeIndex.Find((string)typeToken, typeof(Object));
            if (type == null || type.IsAbstract || typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("Asset " + assetPath + ": unknown or unusable type " + typeToken);
                return null;
            }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateRaw(type)
                : (Object)SerializedFields.CreateInstance(type);
            asset.m_Name = name;
            if (register != null) register(asset);
            Fill(asset, obj, ctx, true);
            return asset;
        }

        private static GameObject BuildNode(JObject node, Transform parent, Context ctx, string defaultName)
        {
            if (node == null) throw new FormatException("Asset " + ctx.AssetPath + ": a prefab node must be an object.");
            JArray components = node["components"] as JArray;
            bool rect = false;
            if (components != null)
            {
                foreach (JToken c in components)
                {
                    string t = c is JObject ? (string)TypeKey((JObject)c) : null;
                    if (t == "UnityEngine.RectTransform" || t == "RectTransform") rect = true;
                }
            }
            var go = new GameObject((string)node["name"] ?? defaultName, rect, true);
            JToken v;
            if (node.TryGetValue("active", out v)) go.m_ActiveSelf = (bool)v;
            if (node.TryGetValue("tag", out v)) go.tag = (string)v;
            if (node.TryGetValue("layer", out v)) go.layer = (int)v;
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            if (components != null)
            {
                foreach (JToken token in components)
                {
                    var entry = token as JObject;
                    string typeName = entry == null ? null : (string)TypeKey(entry);
                    Type type = typeName == null ? null : TypeIndex.Find(typeName, typeof(Component));
                    if (type == null)
                    {
                        Debug.LogWarning("Asset " + ctx.AssetPath + ": unknown component type '" + typeName + "' on " + go.m_Name);
                        continue;
                    }
                    Component component;
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        component = go.m_Transform;
                    }
                    else
                    {
                        component = Lifecycle.CreateComponentInstance(type);
                        component.AttachTo(go);
                    }
                    ctx.Pending.Add(new KeyValuePair<object, JObject>(component, entry));
                }
            }
            JArray children = node["children"] as JArray;
            if (children != null)
            {
                foreach (JToken child in children) BuildNode(child as JObject, go.m_Transform, ctx, "GameObject");
            }
            return go;
        }

        // The type key of an asset, component entry or polymorphic value: "$type" if present (then "type"
        // may name a field), else "type".
        private static JToken TypeKey(JObject json)
        {
            return json["$type"] ?? json["type"];
        }

        private static void Fill(object target, JObject json, Context ctx, bool hasTypeKey)
        {
            Type type = target.GetType();
            bool typeIsField = json["$type"] != null || !hasTypeKey;
            foreach (KeyValuePair<string, JToken> pair in json)
            {
                if (pair.Key == "$type" || (pair.Key == "type" && !typeIsField)) continue;
                FieldInfo field = SerializedFields.Find(type, pair.Key);
                if (field != null)
                {
                    object value = Convert(pair.Value, field.FieldType, ctx);
                    if (value != SerializedFields.Skip) field.SetValue(target, value);
                    continue;
                }
                PropertyInfo property = FindProperty(type, pair.Key);
                if (property != null)
                {
                    object value = Convert(pair.Value, property.PropertyType, ctx);
                    if (value != SerializedFields.Skip) property.SetValue(target, value);
                    continue;
                }
                Debug.LogWarning("Asset " + ctx.AssetPath + ": " + type.Name + " has no serialized field or settable property '" + pair.Key + "'.");
            }
            FillDefaults(target, json, 0);
        }

        // As Unity deserializes a game class, a serialized field the data leave out is never null: an empty
        // string, array or list, or a default instance of a [Serializable] class (whose own fields get the same).
        private static void FillDefaults(object target, JObject json, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo field in SerializedFields.Get(target.GetType()))
            {
                if (SerializedFields.IsLibraryType(field.DeclaringType) || (json != null && json[field.Name] != null)) continue;
                if (field.GetValue(target) != null) continue;
                Type t = field.FieldType;
                object value = null;
                if (t == typeof(string)) value = string.Empty;
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (SerializedFields.ElementType(t) != null) value = Activator.CreateInstance(t);
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && Attribute.IsDefined(t, typeof(SerializableAttribute), false))
                {
                    value = SerializedFields.CreateInstance(t);
                    FillDefaults(value, null, depth + 1);
                }
                if (value != null) field.SetValue(target, value);
            }
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        private static float F(JObject o, string key, float def)
        {
            JToken v;
            return o.TryGetValue(key, out v) && v.Type != JTokenType.Null ? (float)v : def;
        }

        private static object Convert(JToken token, Type type, Context ctx)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            JObject obj = token as JObject;
            if (obj != null && (obj["$asset"] != null || obj["$ref"] != null || obj["$blank"] != null))
            {
                return ResolveReference(obj, type, ctx);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Debug.LogWarning("Asset " + ctx.AssetPath + ": a reference to " + type.Name + " must be {\"$asset\"|\"$ref\"|\"$blank\": ...} or null.");
                return null;
            }
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null) return Convert(token, underlying, ctx);
            if (type == typeof(string)) return token.Type == JTokenType.String ? (string)token : token.ToString();
            if (type.IsEnum)
            {
                if (token.Type == JTokenType.String) return Enum.Parse(type, (string)token, true);
                return Enum.ToObject(type, token.ToObject<long>());
            }
            if (type.IsPrimitive || type == typeof(decimal)) return token.ToObject(type);
            if (obj != null)
            {
                if (type == typeof(Vector2)) return new Vector2(F(obj, "x", 0), F(obj, "y", 0));
                if (type == typeof(Vector3)) return new Vector3(F(obj, "x", 0), F(obj, "y", 0), F(obj, "z", 0));
                if (type == typeof(Vector4)) return new Vector4(F(obj, "x", 0), F(obj, "y", 0), F(obj, "z", 0), F(obj, "w", 0));
                if (type == typeof(Quaternion))
                {
                    if (obj["w"] == null) return Quaternion.Euler(F(obj, "x", 0), F(obj, "y", 0), F(obj, "z", 0));
                    return new Quaternion(F(obj, "x", 0), F(obj, "y", 0), F(obj, "z", 0), F(obj, "w", 1));
                }
                if (type == typeof(Color)) return new Color(F(obj, "r", 0), F(obj, "g", 0), F(obj, "b", 0), F(obj, "a", 1));
                if (type == typeof(Color32))
                {
                    return new Color32((byte)F(obj, "r", 0), (byte)F(obj, "g", 0), (byte)F(obj, "b", 0), (byte)F(obj, "a", 255));
                }
                if (type == typeof(Rect)) return new Rect(F(obj, "x", 0), F(obj, "y", 0), F(obj, "width", 0), F(obj, "height", 0));
                if (type == typeof(Bounds))
                {
                    return new Bounds((Vector3)Convert(obj["center"], typeof(Vector3), ctx), (Vector3)Convert(obj["size"], typeof(Vector3), ctx));
                }
            }
            Type element = SerializedFields.ElementType(type);
            if (element != null)
            {
                JArray array = token as JArray;
                if (array == null)
                {
                    Debug.LogWarning("Asset " + ctx.AssetPath + ": expected an array for " + type.Name + ".");
                    return SerializedFields.Skip;
                }
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < array.Count; i++)
                {
                    object value = Convert(array[i], element, ctx);
                    if (value == SerializedFields.Skip) value = element.IsValueType ? Activator.CreateInstance(element) : null;
                    if (type.IsArray) list[i] = value;
                    else list.Add(value);
                }
                return list;
            }
            if (obj != null && typeof(IDictionary).IsAssignableFrom(type) && type.IsGenericType)
            {
                Type[] args = type.GetGenericArguments();
                var dict = (IDictionary)Activator.CreateInstance(type);
                foreach (KeyValuePair<string, JToken> pair in obj)
                {
                    object key = args[0].IsEnum ? Enum.Parse(args[0], pair.Key, true) : System.Convert.ChangeType(pair.Key, args[0]);
                    dict[key] = Convert(pair.Value, args[1], ctx);
                }
                return dict;
            }
            if (obj != null && (type.IsClass || (type.IsValueType && !type.IsPrimitive)))
            {
                Type concrete = type;
                bool polymorphic = type.IsAbstract || type.IsInterface;
                JToken typeToken = TypeKey(obj);
                if (polymorphic && typeToken != null)
                {
                    concrete = TypeIndex.Find((string)typeToken, type);
                }
                if (concrete != null && !concrete.IsAbstract && !concrete.IsInterface)
                {
                    object instance = SerializedFields.CreateInstance(concrete);
                    Fill(instance, obj, ctx, polymorphic);
                    return instance;
                }
            }
            try
            {
                return token.ToObject(type);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Asset " + ctx.AssetPath + ": cannot read " + token + " as " + type.Name + ": " + e.Message);
                return SerializedFields.Skip;
            }
        }

        private static object ResolveReference(JObject obj, Type type, Context ctx)
        {
            Type wanted = typeof(Object).IsAssignableFrom(type) || type.IsInterface ? type : typeof(Object);
            JToken v;
            if (obj.TryGetValue("$asset", out v))
            {
                string path = (string)v;
                Object asset = ctx.ResolveAsset(path);
                if (asset == null)
                {
                    Debug.LogWarning("Asset " + ctx.AssetPath + ": referenced asset '" + path + "' not found.");
                    return null;
                }
                Object adapted = Adapt(asset, wanted);
                if (adapted == null) Debug.LogWarning("Asset " + ctx.AssetPath + ": asset '" + path + "' is not a " + wanted.Name + ".");
                return adapted;
            }
            if (obj.TryGetValue("$ref", out v))
            {
                if (ctx.PrefabRoot == null)
                {
                    Debug.LogWarning("Asset " + ctx.AssetPath + ": $ref is only valid inside a prefab.");
                    return null;
                }
                string path = (string)v ?? string.Empty;
                Transform target = path.Length == 0 || path == "." ? ctx.PrefabRoot.m_Transform : ctx.PrefabRoot.m_Transform.Find(path);
                if (target == null)
                {
                    Debug.LogWarning("Asset " + ctx.AssetPath + ": $ref '" + path + "' not found in the prefab.");
                    return null;
                }
                JToken componentName;
                if (obj.TryGetValue("$component", out componentName))
                {
                    string n = (string)componentName;
                    foreach (Component c in target.m_GameObject.m_Components)
                    {
                        if (c.GetType().Name == n || c.GetType().FullName == n) return Adapt(c, wanted);
                    }
                    Debug.LogWarning("Asset " + ctx.AssetPath + ": no component '" + n + "' on '" + path + "'.");
                    return null;
                }
                return Adapt(target.m_GameObject, wanted);
            }
            obj.TryGetValue("$blank", out v);
            Type blankType = TypeIndex.Find((string)v, typeof(Object));
            if (blankType == null || !wanted.IsAssignableFrom(blankType)) blankType = wanted;
            if (blankType == typeof(Object) || blankType.IsAbstract || blankType.IsInterface)
            {
                Debug.LogWarning("Asset " + ctx.AssetPath + ": cannot make a blank " + v + ".");
                return null;
            }
            JToken blankName;
            return Blank(blankType, obj.TryGetValue("name", out blankName) ? (string)blankName : (string)v);
        }
    }
}
