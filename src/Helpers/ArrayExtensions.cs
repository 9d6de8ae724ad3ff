/*
 * Small sequence and string helpers: two run an action on every element, one of them also handing
 * the elements back as an array, and ContainsAny reports whether a string holds any of several
 * substrings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.Helpers
{
    public static class ArrayExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> first, Action<T> action)
        {
            foreach (var arrayElem in first)
            {
                action(arrayElem);
            }
        }
        
        public static IEnumerable<T> ForEachWithReturn<T>(this IEnumerable<T> first, Action<T> action)
        {
            // An existing array is reused and any other source is buffered once, so the returned
            // value can be enumerated again without re-running a lazy query.
            var enumerable = first as T[] ?? first.ToArray();
            foreach (var arrayElem in enumerable)
            {
                action(arrayElem);
            }

            return enumerable;
        }

        public static bool ContainsAny(this string haystack, params string[] needles)
        {
            foreach (string needle in needles)
            {
                if (haystack.Contains(needle))
                    return true;
            }
            return false;
        }
    }
}
