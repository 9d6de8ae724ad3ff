// Stand-in for ModestTree.Assert and ModestTree.LinqExtensions (Zenject's helper library): the members the game calls.
using System.Collections.Generic;
using Zenject;

namespace ModestTree
{
    /// <summary>Assertions that throw a ZenjectException when they fail.</summary>
    public static class Assert
    {
        public static void That(bool condition)
        {
            if (!condition)
            {
                throw CreateException("Assert hit!");
            }
        }

        public static void That(bool condition, string message)
        {
            if (!condition)
            {
                throw CreateException("Assert hit! " + message);
            }
        }

        public static void IsNotNull(object value)
        {
            if (IsNullValue(value))
            {
                throw CreateException("Assert Hit! Found null pointer when value was expected");
            }
        }

        public static void IsNotNull(object value, string message)
        {
            if (IsNullValue(value))
            {
                throw CreateException("Assert Hit! Found null pointer when value was expected. " + message);
            }
        }

        public static void IsType<T>(object obj, string message)
        {
            if (!(obj is T))
            {
                throw CreateException("Assert Hit! Wrong type found. Expected '" + typeof(T).Name + "' but found '"
                    + (obj == null ? "null" : obj.GetType().Name) + "'. " + message);
            }
        }

        public static ZenjectException CreateException(string message)
        {
            return new ZenjectException(message);
        }

        // A destroyed engine object counts as null, as UnityEngine.Object's own == does.
        private static bool IsNullValue(object value)
        {
            if (value == null) return true;
            UnityEngine.Object unityObject = value as UnityEngine.Object;
            // Zenject's own IsNotNull compares only the reference, so a destroyed engine object
            // passes there but throws here.
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }
    }

    public static class LinqExtensions
    {
        /// <summary>True when the sequence holds the item (compared with Equals).</summary>
        public static bool ContainsItem<T>(this IEnumerable<T> list, T value)
        {
            // Zenject's ContainsItem runs a LINQ Where over the list, which throws on a null list,
            // where this stub returns false.
            if (list == null) return false;
            var comparer = EqualityComparer<T>.Default;
            foreach (T item in list)
            {
                if (comparer.Equals(item, value)) return true;
            }
            return false;
        }
    }
}
