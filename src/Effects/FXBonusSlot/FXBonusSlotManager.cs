/*
 * Keeps at most one pooled particle effect per bonus display slot: Show spawns one and records it,
 * and Hide returns it to the pool and drops the record.
 */
using System.Collections.Generic;
using Game.UI.BonusDisplay;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXBonusSlot
{
    public class FXBonusSlotManager
    {
        private readonly MonoMemoryPool<ParticleSystem> _effectPool;
        /// <summary>
        /// Maps each slot to its live effect; the key checks make a repeated Show or Hide for the
        /// same slot do nothing.
        /// </summary>
        private readonly Dictionary<UIBonusDisplaySlot, ParticleSystem> _particleSystems;

        public FXBonusSlotManager(MonoMemoryPool<ParticleSystem> effectPool)
        {
            _effectPool = effectPool;
            _particleSystems = new Dictionary<UIBonusDisplaySlot, ParticleSystem>();
        }

        public void Show(UIBonusDisplaySlot slot)
        {
            if (_particleSystems.ContainsKey(slot))
            {
                return;
            }

            var effect = _effectPool.Spawn();
            // Placed one unit toward negative z from the slot, e.g. a slot at (3, 2, 0) puts the
            // effect at (3, 2, -1).
            effect.transform.position = slot.transform.position + Vector3.back;
            _particleSystems.Add(slot, effect);
        }

        public void Hide(UIBonusDisplaySlot slot)
        {
            if (!_particleSystems.ContainsKey(slot))
            {
                return;
            }

            var particleSystem = _particleSystems[slot];
            _particleSystems.Remove(slot);
            _effectPool.Despawn(particleSystem);
        }
    }
}
