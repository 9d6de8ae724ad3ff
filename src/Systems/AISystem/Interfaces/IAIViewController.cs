/*
 * Visual side of an AI: visibility, facing direction, position and a teleportation effect.
 */
using Game.Entities.Worker.Interfaces;
using UnityEngine;

namespace Game.Systems.AISystem.Interfaces
{
    public interface IAIViewController
    {
        void SetVisibility(bool flag);
        void SetDirection(eDirection direction);
        Vector3 GetPosition();
        void ShowTeleportationEffect();
    }
}
