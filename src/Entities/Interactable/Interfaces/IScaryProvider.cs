/*
 * Scary-source contract: a position, a radius, ScarySettings, and an IsScary query.
 */
using Game.Entities.Settings;
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IScaryProvider {

        Vector3 GetScaryPosition ();

        float GetScaryRadius ();
        
        ScarySettings GetScarySettings();

        bool IsScary ();
    }
}
