/*
 * Asset holding an entity's balance data: interaction time, resources given and spent, required
 * workers, interaction and handle types, a generic float and bonus points.
 */
using Game.Entities.Enums;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Game.Entities.Settings
{
    [CreateAssetMenu(fileName = "BalanceSettings", menuName = "EntitySettings/BalanceSettings")]
    public class BalanceSettings : ScriptableObject
    {
        /// <summary>
        /// Odin's Wrap keeps the inspector value wrapped into 0 to 100.
        /// </summary>
        [Wrap(0, 100)]
        public float InteractionTime;
        public ResourceStack[] Give;
        public ResourceStack[] Cost;
        public EWorkerType WorkerType;
        public int WorkerCount;
        public EInteractionType InteractionType;
        public EHandleType HandleType;
        public float FloatParam0;
        public int BonusPoints;
    }
}
