/*
 * Serializable per-level spell entry: the spell type and the point cost charged when it is cast.
 */
using System;

namespace Game.Managers.SpellManager
{
    [Serializable]
    public class SpellLevelSettings
    {
        public ESpellType SpellType;
        public int        Value;
    }
}
