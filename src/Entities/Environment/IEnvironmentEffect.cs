/*
 * Contract for an environment effect that is started at a given Vector3 position.
 */
using UnityEngine;

namespace Game.Entities.Environment {
    public interface IEnvironmentEffect {
        void EffectStart(Vector3 position);
    }
}
