// Stand-in for Zenject.InjectContext and TypeValuePair (Zenject): what is being resolved, for which object, in which container.
using System;
using System.Collections.Generic;

namespace Zenject
{
    public enum InjectSources
    {
        Any,
        Local,
        Parent,
        AnyParent,
    }

    /// <summary>
    /// Describes one resolve: the requested type and id, the object being injected (type and, once
    /// created, instance) and the container asked. FromMethod/UnderTransform lambdas receive it.
    /// </summary>
    public class InjectContext
    {
        public InjectContext()
        {
            SourceType = InjectSources.Any;
            MemberName = "";
        }

        public InjectContext(DiContainer container, Type memberType)
            : this()
        {
            Container = container;
            MemberType = memberType;
        }

        public InjectContext(DiContainer container, Type memberType, object identifier)
            : this(container, memberType)
        {
            Identifier = identifier;
        }

        public InjectContext(DiContainer container, Type memberType, object identifier, bool optional)
            : this(container, memberType, identifier)
        {
            Optional = optional;
        }

        /// <summary>The container the resolve was asked of.</summary>
        public DiContainer Container { get; set; }

        /// <summary>The type of the object whose member is being injected (null for a direct Resolve).</summary>
        public Type ObjectType { get; set; }

        /// <summary>The object being injected, once it exists (null during constructor injection).</summary>
        public object ObjectInstance { get; set; }

        /// <summary>The requested type.</summary>
        public Type MemberType { get; set; }

        public string MemberName { get; set; }

        public object Identifier { get; set; }

        public bool Optional { get; set; }

        public InjectSources SourceType { get; set; }

        public InjectContext ParentContext { get; set; }

        public IEnumerable<InjectContext> ParentContextsAndSelf
        {
            get
            {
                for (InjectContext c = this; c != null; c = c.ParentContext)
                {
                    yield return c;
                }
            }
        }

        /// <summary>A context for a nested resolve; object type, instance, container and optional flag are inherited.</summary>
        public InjectContext CreateSubContext(Type memberType, object identifier)
        {
            return new InjectContext
            {
                ParentContext = this,
                MemberType = memberType,
                Identifier = identifier,
                ObjectType = ObjectType,
                ObjectInstance = ObjectInstance,
                Optional = Optional,
                SourceType = SourceType,
                Container = Container,
            };
        }

        /// <summary>The chain of objects being built, outermost last, for error messages.</summary>
        public string GetObjectGraphString()
        {
            var parts = new List<string>();
            foreach (InjectContext c in ParentContextsAndSelf)
            {
                if (c.ObjectType != null && (parts.Count == 0 || parts[parts.Count - 1] != c.ObjectType.Name))
                {
                    parts.Add(c.ObjectType.Name);
                }
            }
            parts.Reverse();
            return string.Join(" -> ", parts);
        }

        public override string ToString()
        {
            return "InjectContext(" + (MemberType == null ? "?" : MemberType.Name)
                + (Identifier == null ? "" : " id '" + Identifier + "'")
                + (ObjectType == null ? "" : " into " + ObjectType.Name) + ")";
        }
    }

    /// <summary>An extra argument for Instantiate/factories: matched by type to constructor parameters and inject members.</summary>
    public class TypeValuePair
    {
        public TypeValuePair(Type type, object value)
        {
            Type = type;
            Value = value;
        }

        public Type Type { get; private set; }

        public object Value { get; private set; }
    }

    public static class InjectUtil
    {
        /// <summary>Typed argument list from plain values; null values cannot be typed and are refused.</summary>
        public static List<TypeValuePair> CreateArgList(IEnumerable<object> args)
        {
            var result = new List<TypeValuePair>();
            if (args == null) return result;
            foreach (object arg in args)
            {
                if (arg == null)
                {
                    throw new ZenjectException("Cannot include null values when creating a zenject argument list because "
                        + "zenject has no way of deducing the type from a null value. If you want to allow null, use the "
                        + "Explicit form (TypeValuePair).");
                }
                result.Add(new TypeValuePair(arg.GetType(), arg));
            }
            return result;
        }

        /// <summary>Removes and returns the first argument whose type fits the requested type.</summary>
        internal static bool PopValueWithType(List<TypeValuePair> args, Type injectedType, out object value)
        {
            if (args != null)
            {
                for (int i = 0; i < args.Count; i++)
                {
                    if (injectedType.IsAssignableFrom(args[i].Type))
                    {
                        value = args[i].Value;
                        args.RemoveAt(i);
                        return true;
                    }
                }
            }
            value = null;
            return false;
        }
    }
}
