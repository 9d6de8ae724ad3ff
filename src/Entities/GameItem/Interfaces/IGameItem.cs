/*
 * Game item contract: an availability check, an interaction callback and a position.
 */
using UnityEngine;

namespace Game.Entities.GameItem.Interfaces {
    public interface IGameItem {
        bool IsAvailable();

        void OnInteraction();

        Vector3 GetPosition();

    }
}
