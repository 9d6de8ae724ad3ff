/*
 * Adds a lazy DistinctBy that yields elements in source order, keeping only the first element for
 * each key.
 */
using System;
using System.Collections.Generic;

public static class LinqExtensions
{
    public static IEnumerable<TSource> DistinctBy<TSource, TKey>
        (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
    {
        HashSet<TKey> seenKeys = new HashSet<TKey>();
        foreach (TSource element in source)
        {
            // Add returns false for a key already seen; keys 1, 2, 1 yield only the first two
            // elements.
            if (seenKeys.Add(keySelector(element)))
            {
                yield return element;
            }
        }
    }
}
