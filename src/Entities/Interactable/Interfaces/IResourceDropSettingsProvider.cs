/*
 * Supplies the start and end positions of a resource drop, and a GameObject.
 */
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IResourceDropSettingsProvider {

        Vector3 GetStartResourceDropSettings();
        
        Vector3 GetEndResourceDropSettings();
        
        GameObject GetGameObject();
    }
}
