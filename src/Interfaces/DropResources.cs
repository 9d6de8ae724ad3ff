/*
 * Data holder pairing dropped resource stacks with a flag marking them as additional resources.
 */
using Game.Entities;

namespace Game.Interfaces
{
    public class DropResources
    {
        public ResourceStack[] ResourceStacks;
        public bool AdditionalResources;
    }
}
