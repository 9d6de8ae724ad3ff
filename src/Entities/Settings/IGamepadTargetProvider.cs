/*
 * Maps an EGamepadTargetPositionType corner to a Vector3 position.
 */
using UnityEngine;

namespace Game.Entities.Settings {
    public interface IGamepadTargetProvider {
        Vector3 GetGamepadTargetPosition(EGamepadTargetPositionType type);
    }
}
