/*
 * Hammer bonus contract: an availability check, applying a float multiplier, a bool flag setter
 * and an icon position.
 */
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IHammerBonusProvider {
        bool IsAvailableBonus();

        void ApplyHammerBonus(float multiplier);

        void SetApplyingBonus(bool flag);

        Vector3 GetHammerBonusIconPosition();

    }
}
