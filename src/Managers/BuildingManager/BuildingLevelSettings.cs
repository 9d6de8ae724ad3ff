/*
 * Serializable per-level building data: a tag plus start and maximum state values.
 */
using System;

namespace Game.Managers.BuildingManager
{
    [Serializable]
    public class BuildingLevelSettings
    {
        public String Tag;
        
        public int StartState;
        public int MaximumState;
    }
}
