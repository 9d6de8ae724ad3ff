/*
 * Supplies a Vector3 effect position and a float pause value.
 */
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IFXSettingsProvider {
        Vector3 GetFXPosition();

        float GetPauseEffect();

    }
}
