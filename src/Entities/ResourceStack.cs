/*
 * Serializable amount of one resource type with an effect type; it supports subtracting a matching
 * stack, scaling by an integer and copying field by field.
 */
using System;
using Game.Entities.Enums;
using UnityEngine;

namespace Game.Entities
{
    [Serializable]
    public class ResourceStack
    {
        public EResourceType ResourceType;
        public EResourceEffectType EffectType;
        public int ResourceCount = 1;

        public void RemoveResource(ResourceStack otherStack)
        {
            // A stack of another resource type is ignored; the effect type is not compared.
            if (otherStack.ResourceType == ResourceType)
            {
                ResourceCount -= otherStack.ResourceCount;

                // Clamps at zero, so 3 minus 5 leaves 0 rather than -2.
                if (ResourceCount < 0)
                {
                    ResourceCount = 0;
                }
            }
        }
        
        public static ResourceStack operator *(ResourceStack stack, int multiplier)
        {
            // Builds a new stack and leaves the operand unchanged, e.g. 2 of a resource times 3
            // gives a new stack of 6.
            return new ResourceStack
            {
                ResourceType = stack.ResourceType,
                ResourceCount = stack.ResourceCount * multiplier,
                EffectType = stack.EffectType
            };
        }

        public ResourceStack Copy()
        {
            return new ResourceStack()
            {
                ResourceType = ResourceType, 
                ResourceCount = ResourceCount,
                EffectType = EffectType
            };
        }
    }
}
