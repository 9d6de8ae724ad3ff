/*
 * Declares signal payload types: one empty, two that carry a single Boolean flag, and one that
 * pairs a flag with a WayPoint.
 */
using System;
using Game.Managers.PathFinding;

namespace Game.Entities.Interactable.Signals
{
    public class AviabilityChangedSignal
    {
    }
    
    public class PathAviabilityChangedSignal
    {
        public Boolean Flag;
    }
    
    public class ResourcesAviabilityChangedSignal
    {
        public Boolean Flag;
    }
    
    public class FrozenStateChangedSignal
    {
        public WayPoint Point;
        public Boolean Flag;
    }
}
