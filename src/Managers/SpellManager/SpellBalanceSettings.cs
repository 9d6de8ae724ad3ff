/*
 * Serializable per-spell tuning: the duration Spell counts down in seconds, plus one type-specific
 * value.
 */
using System;

namespace Game.Managers.SpellManager
{    
    [Serializable]
    public class SpellBalanceSettings
    {
        public ESpellType         SpellType;
        public float              Time;
        public float              FloatValue0;
    }
}
