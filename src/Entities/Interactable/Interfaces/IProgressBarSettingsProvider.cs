/*
 * Supplies two progress-bar positions, the second one for a round bar.
 */
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IProgressBarSettingsProvider {
        Vector3 GetProgressBarPosition();

        Vector3 GetRoundProgressBarPosition();
    }
}
