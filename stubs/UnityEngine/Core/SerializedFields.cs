// Stand-in helper for Unity's serialization rules (Unity engine): which fields Instantiate copies and the asset loader fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();

        // Namespaces of the engine and of the other library stand-ins. Unity serializes its own components'
        // state natively, so for these types every instance field is kept except [NonSerialized] and delegates.
        private static readonly string[] s_LibraryNamespaces =
        {
            "UnityEngine", "TMPro", "Spine", "DG.Tweening", "HutongGames", "InControl", "Coffee"
        };

        // Engine base classes whose own fields are bookkeeping, handled by the engine itself.
        internal static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
        }

        internal static bool IsLibraryType(Type t)
        {
            string ns = t.Namespace;
            if (ns == null) return false;
            foreach (string prefix in s_LibraryNamespaces)
            {
                if (ns == prefix || ns.StartsWith(prefix + ".", StringComparison.Ordinal)) return true;
            }
            return false;
        }

        // Serialized instance fields of a type, base classes first, engine bookkeeping excluded.
        internal static FieldInfo[] Get(Type type)
        {
            FieldInfo[] fields;
            if (s_Cache.TryGetValue(type, out fields)) return fields;
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && !IsCoreBase(t); t = t.BaseType) chain.Add(t);
            chain.Reverse();
            var list = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f)) list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Cache[type] = fields;
            return fields;
        }

        internal static FieldInfo Find(Type type, string name)
        {
            foreach (FieldInfo f in Get(type))
            {
                if (f.Name == name) return f;
            }
            return null;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) return false;
            if (IsDelegateLike(f.FieldType)) return false;
            if (IsLibraryType(f.DeclaringType)) return true;
            if (f.IsInitOnly) return false;
            if (!f.IsPublic && !Attribute.IsDefined(f, typeof(SerializeField))) return false;
            return IsSerializableType(f.FieldType, 0);
        }

        private static bool IsDelegateLike(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return true;
            Type element = ElementType(t);
            return element != null && typeof(Delegate).IsAssignableFrom(element);
        }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        // What Unity can serialize in a game class field.
        private static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            Type element = ElementType(t);
            if (element != null) return depth == 0 && (t.IsArray ? t.GetArrayRank() == 1 : true) && IsSerializableType(element, depth + 1);
            if (t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (t.IsGenericType && !t.IsValueType && !Attribute.IsDefined(t, typeof(SerializableAttribute))) return false;
            if (IsLibraryType(t)) return true;
            // A Dictionary field in a game class counts as serialized here, because that .NET type
            // carries [Serializable]. Unity does not serialize dictionaries.
            return Attribute.IsDefined(t, typeof(SerializableAttribute), false);
        }

        // ---- deep copy used by Instantiate ----

        internal static readonly object Skip = new object();

        // Copies the serialized fields of `source` onto `target`; references to objects in `remap` are redirected.
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> remap, Dictionary<object, object> visited)
        {
            foreach (FieldInfo f in Get(source.GetType()))
            {
                object value = CloneValue(f.GetValue(source), remap, visited);
                if (value == Skip) continue;
                f.SetValue(target, value);
            }
        }

        internal static object CloneValue(object value, Dictionary<Object, Object> remap, Dictionary<object, object> visited)
        {
            // A null field stays null in the copy. Unity's serializer would give a null field of a
            // [Serializable] plain class a new instance with default values.
            if (value == null) return null;
            Object obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                return remap != null && remap.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (value is Delegate) return Skip;
            object existing;
            // The visited table keeps shared or cyclic plain objects shared in the copy. Unity
            // serializes plain class fields inline by value, without [SerializeReference], so two
            // fields that shared one object get separate copies after Instantiate.
            if (!t.IsValueType && visited.TryGetValue(value, out existing)) return existing;
            if (t.IsArray)
            {
                var source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                visited[value] = copy;
                for (int i = 0; i < source.Length; i++)
                {
                    object v = CloneValue(source.GetValue(i), remap, visited);
                    copy.SetValue(v == Skip ? null : v, i);
                }
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                visited[value] = copy;
                foreach (object item in list)
                {
                    object v = CloneValue(item, remap, visited);
                    copy.Add(v == Skip ? null : v);
                }
                return copy;
            }
            if (value is IDictionary dict)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                visited[value] = copy;
                foreach (DictionaryEntry e in dict)
                {
                    object v = CloneValue(e.Value, remap, visited);
                    copy[e.Key] = v == Skip ? null : v;
                }
                return copy;
            }
            if (t.IsValueType)
            {
                // Boxed copy, then deep copies of any reference fields.
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(value);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.FieldType.IsValueType || f.FieldType == typeof(string)) continue;
                    object v = CloneValue(f.GetValue(value), remap, visited);
                    if (v != Skip) f.SetValue(copy, v);
                }
                return copy;
            }
            // Plain classes: [Serializable] ones, and the engine/library stand-ins' own helper objects.
            if (!Attribute.IsDefined(t, typeof(SerializableAttribute), false) && !IsLibraryType(t)) return Skip;
            object instance = CreateInstance(t);
            visited[value] = instance;
            CopyFields(value, instance, remap, visited);
            return instance;
        }

        internal static object CreateInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }
}
