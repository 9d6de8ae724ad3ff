/*
 * Contract for anything that can report a Unity Bounds value.
 */
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IBounds {
        Bounds GetBounds();
    }
}
