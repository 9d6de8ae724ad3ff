/*
 * Outline contract: its settings and position, whether it is shown, and whether a path check
 * applies.
 */
using Game.Entities.Settings;
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IOutlineProvider {

        OutlineSettings GetOutlineSettings();

        Vector3 GetOutlinePosition();

        bool IsShowingOutline();

        bool IsCheckPath();
    }
}
