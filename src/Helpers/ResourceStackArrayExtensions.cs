/*
 * Merges two resource stack arrays into one, summing counts per resource type so each type appears
 * once in the result.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities;

namespace Game.Helpers
{
    public static class ResourceStackArrayExtensions
    {
        public static ResourceStack[] Concat(this ResourceStack[] firstStack, ResourceStack[] secondStack)
        {
            // Running totals per type; duplicates within either array merge too, e.g. [A:3, A:2]
            // with [A:1, B:4] gives A:6 and B:4.
            var tempCache = new Dictionary<EResourceType, int>();
            
            foreach (var resourceStack in firstStack)
            {
                if (tempCache.ContainsKey(resourceStack.ResourceType))
                {
                    tempCache[resourceStack.ResourceType] += resourceStack.ResourceCount;
                }
                else
                {
                    tempCache.Add(resourceStack.ResourceType, resourceStack.ResourceCount);
                }
            }

            foreach (var resourceStack in secondStack)
            {
                if (tempCache.ContainsKey(resourceStack.ResourceType))
                {
                    tempCache[resourceStack.ResourceType] += resourceStack.ResourceCount;
                }
                else
                {
                    tempCache.Add(resourceStack.ResourceType, resourceStack.ResourceCount);
                }
            }

            // Output order follows the dictionary's enumeration rather than the inputs; counts are
            // plain int sums, so they overflow or go negative as the inputs allow.
            var result = tempCache.Select(x => new ResourceStack()
            {
                ResourceType = x.Key,
                ResourceCount = x.Value
            }).ToArray();

            return result;
        }
    }
}
