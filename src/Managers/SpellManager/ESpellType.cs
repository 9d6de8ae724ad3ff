/*
 * Four spell kinds with explicit values 0 to 3, marked Serializable.
 */
using System;

namespace Game.Managers.SpellManager
{
    [Serializable]
    public enum ESpellType
    {
        Acceleration = 0,
        AdditionalResources = 1,
        AdditionalWorker = 2,
        BonusResources = 3
    }
}
