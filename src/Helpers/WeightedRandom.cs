/*
 * Picks one item with a probability proportional to its integer weight. Choose returns default for
 * an empty sequence. Otherwise it copies the sequence to a list, draws a number below the total
 * weight, and walks the cumulative ranges to find the item that owns that number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.Helpers
{
    public static class WeightedRandom
    {
        public delegate int GetWeightDelegate<in T>(T arg);

        public static T Choose<T>(IEnumerable<T> list, GetWeightDelegate<T> getWeight, System.Random rand)
        {
            return list.Any() == false
                       ? default(T)
                       : ChooseRandomWeighted(list.ToList(), getWeight, rand);
        }

        private static T ChooseRandomWeighted<T>(IList<T> list, GetWeightDelegate<T> getWeight, Random rand)
        {
            int totalWeight = list.Sum(c => getWeight(c));

            int randomweight = rand.Next(totalWeight);

            int sum = 0;

            foreach (T item in list)
            {
                // Each item owns the values from sum to sum+weight-1; with weights 2 and 3, a draw
                // of 3 returns the second item.
                for (int i = sum; i < getWeight(item) + sum; i++)
                {
                    if (i >= randomweight)
                    {
                        return item;
                    }
                }
                sum += getWeight(item);
            }

            // This line is reached only when no range holds the draw, for example when every
            // weight is zero.
            return list.First();
        }
    }
}
