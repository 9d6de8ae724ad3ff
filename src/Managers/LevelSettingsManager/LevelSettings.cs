/*
 * Per-level tuning asset holding goal texts, times, fail counts, starting resources, visible
 * resource types and spells.
 */
using Game.Entities;
using Game.Entities.Enums;
using Game.Managers.SpellManager;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Game.Managers.LevelSettingsManager
{
    [CreateAssetMenu(fileName = "LevelSettings", menuName = "Settings/LevelSettings")]
    public class LevelSettings : ScriptableObject
    {
        /// <summary>
        /// Hidden in the inspector because LevelSettingsManager fills it from save data after the
        /// asset loads.
        /// </summary>
        [HideInInspector]
        public int FailCount;

        public int FullTime;
        /// <summary>
        /// Odin shows each goal string in a three-line text box.
        /// </summary>
        [MultiLinePropertyAttribute(3)]
        public string[] GoalDefinitions;
        public int GoldTime;
        public int SilverTime;
        public int Level;
        public int PredictedFailCount;
        public ResourceStack[] ResourcesOnStart = default;
        public EResourceType[] VisibleResourceTypes = default;
        public SpellLevelSettings[] SpellsOnLevel = default;
    }
}
