/*
 * Per-level building settings: Level is matched against the saved current level, and Settings
 * entries are looked up by tag.
 */
using UnityEngine;

namespace Game.Managers.BuildingManager
{
    public class BuildingsAsset : ScriptableObject
    {
        public int Level;
        public BuildingLevelSettings[] Settings;
    }
}
