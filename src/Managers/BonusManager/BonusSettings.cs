/*
 * Serializable data for a bonus, grouped by BonusSettings. The player part holds the number of
 * uses, the type and the current state, and the balance part holds the unlock level, time and
 * multiplier. Each part has a copy constructor that duplicates its fields into a new object.
 */
using Game.Managers.BonusManager.Interfaces;
using UnityEngine;

namespace Game.Managers.BonusManager
{
    [System.Serializable]
    public class BonusPlayerSettings
    {
        [Tooltip("Number of bonuses available when the bonus is unblocked")]
        public int CountBonus;
        public BonusType Type;
        [HideInInspector]
        public BonusState State;

        /// <summary>
        /// The icon name is simply the type's name string.
        /// </summary>
        public string Icon => Type.ToString();

        public BonusPlayerSettings(int count, BonusType type, BonusState state)
        {
            Type = type;
            CountBonus = count;
            State = state;
        }

        public BonusPlayerSettings(BonusPlayerSettings origin)
        {
            Type = origin.Type;
            CountBonus = origin.CountBonus;
            State = origin.State;
        }
    }

    [System.Serializable]
    public class BonusBalanceSettings
    {
        [Tooltip("Level at which this bonus appears")]
        public int UnlockLevel;
        public float Time;
        public float Multiplier;
        /// <summary>
        /// Hidden in the inspector because AssociateType fills it in from the player settings.
        /// </summary>
        [HideInInspector]
        public BonusType Type;

        public BonusBalanceSettings(int level, float time, float multiplier, BonusType type)
        {
            UnlockLevel = level;
            Time = time;
            Multiplier = multiplier;
            Type = type;
        }

        public BonusBalanceSettings(BonusBalanceSettings origin)
        {
            UnlockLevel = origin.UnlockLevel;
            Time = origin.Time;
            Multiplier = origin.Multiplier;
            Type = origin.Type;
        }
    }

    [System.Serializable]
    public class BonusSettings
    {
        public BonusPlayerSettings PlayerSettings;
        public BonusBalanceSettings BalanceSettings;

        /// <summary>
        /// Copies the player type into the balance part so both agree; both parts must be non-null.
        /// </summary>
        public void AssociateType()
        {
            BalanceSettings.Type = PlayerSettings.Type;
        }
    }
}
