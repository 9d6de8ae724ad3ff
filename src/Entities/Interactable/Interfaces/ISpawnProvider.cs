/*
 * Spawn contract: spawn, an alive check and a position.
 */
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface ISpawnProvider {
        void Spawn();

        bool IsAlive();

        Vector3 GetPosition();

    }
}
