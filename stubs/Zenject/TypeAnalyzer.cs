// Stand-in for Zenject's reflection cache (Zenject): which constructor, fields, properties and methods of a type receive injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    /// <summary>One injected value: a constructor or method parameter, a field or a property.</summary>
    internal sealed class InjectableInfo
    {
        public Type MemberType;
        public string MemberName;
        public object Identifier;
        public bool Optional;
        public bool HasDefaultValue;
        public object DefaultValue;
        public Action<object, object> Setter;
    }

    internal sealed class InjectMethodInfo
    {
        public MethodInfo Method;
        public InjectableInfo[] Parameters;
    }

    /// <summary>Fields/properties and [Inject] methods declared by one class of the hierarchy.</summary>
    internal sealed class InjectLevel
    {
        public Type DeclaringType;
        public readonly List<InjectableInfo> Members = new List<InjectableInfo>();
        public readonly List<InjectMethodInfo> Methods = new List<InjectMethodInfo>();
    }

    internal sealed class InjectTypeInfo
    {
        public Type Type;
        public ConstructorInfo Constructor;
        public InjectableInfo[] ConstructorParameters = new InjectableInfo[0];
        /// <summary>Base class first, as injection runs.</summary>
        public readonly List<InjectLevel> Levels = new List<InjectLevel>();
        public bool HasMembers;
    }

    internal static class TypeAnalyzer
    {
        private const BindingFlags DeclaredInstance =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, InjectTypeInfo> s_Cache = new Dictionary<Type, InjectTypeInfo>();

        public static InjectTypeInfo GetInfo(Type type)
        {
            InjectTypeInfo info;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(type, out info)) return info;
            }
            info = Analyze(type);
            lock (s_Cache)
            {
                s_Cache[type] = info;
            }
            return info;
        }

        private static InjectTypeInfo Analyze(Type type)
        {
            var info = new InjectTypeInfo { Type = type };
            if (!type.IsAbstract && !type.IsInterface)
            {
                info.Constructor = ChooseConstructor(type);
                if (info.Constructor != null)
                {
                    info.ConstructorParameters = info.Constructor.GetParameters().Select(CreateForParameter).ToArray();
                }
            }

            var hierarchy = new List<Type>();
            // The walk ends only at the exact UnityEngine namespace, while Zenject also skips
            // types in System and in namespaces under UnityEngine.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                // Engine base classes hold nothing to inject.
                if (t.Namespace == "UnityEngine") break;
                hierarchy.Add(t);
            }
            hierarchy.Reverse();

            foreach (Type t in hierarchy)
            {
                var level = new InjectLevel { DeclaringType = t };
                foreach (FieldInfo field in t.GetFields(DeclaredInstance))
                {
                    InjectAttributeBase attr = field.GetCustomAttribute<InjectAttributeBase>(false);
                    if (attr == null) continue;
                    FieldInfo captured = field;
                    level.Members.Add(new InjectableInfo
                    {
                        MemberType = field.FieldType,
                        MemberName = field.Name,
                        Identifier = attr.Id,
                        Optional = attr.Optional,
                        Setter = (obj, value) => captured.SetValue(obj, value),
                    });
                }
                foreach (PropertyInfo property in t.GetProperties(DeclaredInstance))
                {
                    InjectAttributeBase attr = property.GetCustomAttribute<InjectAttributeBase>(false);
                    if (attr == null) continue;
                    Action<object, object> setter = null;
                    MethodInfo setMethod = property.GetSetMethod(true);
                    if (setMethod != null)
                    {
                        setter = (obj, value) => setMethod.Invoke(obj, new[] { value });
                    }
                    else
                    {
                        FieldInfo backing = t.GetField("<" + property.Name + ">k__BackingField", DeclaredInstance);
                        if (backing == null)
                        {
                            throw new ZenjectException("Property '" + property.Name + "' of type '" + t.Name
                                + "' has [Inject] but no setter.");
                        }
                        setter = (obj, value) => backing.SetValue(obj, value);
                    }
                    level.Members.Add(new InjectableInfo
                    {
                        MemberType = property.PropertyType,
                        MemberName = property.Name,
                        Identifier = attr.Id,
                        Optional = attr.Optional,
                        Setter = setter,
                    });
                }
                foreach (MethodInfo method in t.GetMethods(DeclaredInstance))
                {
                    if (method.GetCustomAttribute<InjectAttribute>(false) == null) continue;
                    if (method.ContainsGenericParameters)
                    {
                        throw new ZenjectException("Generic method '" + method.Name + "' of type '" + t.Name + "' cannot have [Inject].");
                    }
                    // An override of an [Inject] method of a base class is reached through the base
                    // method's virtual call, so it is not called a second time here.
                    MethodInfo baseDefinition = method.GetBaseDefinition();
                    if (baseDefinition.DeclaringType != method.DeclaringType
                        && baseDefinition.GetCustomAttribute<InjectAttribute>(false) != null)
                    {
                        continue;
                    }
                    level.Methods.Add(new InjectMethodInfo
                    {
                        Method = method,
                        Parameters = method.GetParameters().Select(CreateForParameter).ToArray(),
                    });
                }
                if (level.Members.Count > 0 || level.Methods.Count > 0)
                {
                    info.Levels.Add(level);
                    info.HasMembers = true;
                }
            }
            return info;
        }

        // The [Inject] constructor, else the only public one, else the public one with most parameters.
        private static ConstructorInfo ChooseConstructor(Type type)
        {
            ConstructorInfo[] all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (all.Length == 0) return null;
            // If several constructors carry [Inject], this stub takes the first of them, where
            // Zenject throws.
            ConstructorInfo marked = all.FirstOrDefault(c => c.GetCustomAttribute<InjectAttribute>(false) != null);
            if (marked != null) return marked;
            ConstructorInfo[] publicOnes = all.Where(c => c.IsPublic).ToArray();
            if (publicOnes.Length == 1) return publicOnes[0];
            // With several public constructors and none marked, Zenject takes the constructor with
            // the fewest parameters, but this stub takes the public one with the most.
            if (publicOnes.Length > 1) return publicOnes.OrderByDescending(c => c.GetParameters().Length).First();
            return all.OrderBy(c => c.GetParameters().Length).First();
        }

        private static InjectableInfo CreateForParameter(ParameterInfo parameter)
        {
            InjectAttributeBase attr = parameter.GetCustomAttribute<InjectAttributeBase>(false);
            bool hasDefault = parameter.HasDefaultValue;
            return new InjectableInfo
            {
                MemberType = parameter.ParameterType,
                MemberName = parameter.Name,
                Identifier = attr == null ? null : attr.Id,
                Optional = (attr != null && attr.Optional) || hasDefault,
                HasDefaultValue = hasDefault,
                DefaultValue = hasDefault ? parameter.DefaultValue : null,
            };
        }
    }
}
