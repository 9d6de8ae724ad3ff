// Stand-in helper for the Unity engine's type registry: finds classes by full or short name for the asset loader.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class TypeIndex
    {
        private static Dictionary<string, Type> s_ByFullName;
        private static Dictionary<string, List<Type>> s_ByShortName;

        private static void Build()
        {
            if (s_ByFullName != null) return;
            var full = new Dictionary<string, Type>();
            var shortNames = new Dictionary<string, List<Type>>();
            var assemblies = new List<Assembly> { typeof(TypeIndex).Assembly };
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assemblies.Contains(a)) assemblies.Add(a);
            }
            foreach (Assembly a in assemblies)
            {
                if (a.IsDynamic) continue;
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || t.FullName == null) continue;
                    if (!full.ContainsKey(t.FullName)) full[t.FullName] = t;
                    string dotted = t.FullName.Replace('+', '.');
                    if (!full.ContainsKey(dotted)) full[dotted] = t;
                    List<Type> list;
                    if (!shortNames.TryGetValue(t.Name, out list)) shortNames[t.Name] = list = new List<Type>();
                    list.Add(t);
                }
            }
            s_ByFullName = full;
            s_ByShortName = shortNames;
        }

        // A type by name that is assignable to `baseType` (short names may be ambiguous).
        internal static Type Find(string name, Type baseType)
        {
            Build();
            Type t;
            if (s_ByFullName.TryGetValue(name, out t) && baseType.IsAssignableFrom(t)) return t;
            List<Type> list;
            if (s_ByShortName.TryGetValue(name, out list))
            {
                foreach (Type c in list)
                {
                    if (baseType.IsAssignableFrom(c) && c.Namespace != null && c.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal)) return c;
                }
                foreach (Type c in list)
                {
                    if (baseType.IsAssignableFrom(c)) return c;
                }
            }
            return null;
        }
    }
}
