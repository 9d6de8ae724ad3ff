/*
 * Moves an AI toward a point or a GameObject, each call with an inclusive flag. It reports whether
 * the AI is moving and exposes the latest waypoint, the move vector, and speed and teleport
 * multipliers.
 */
using Game.Entities.Worker.Interfaces;
using Game.Managers.PathFinding;
using UnityEngine;

namespace Game.Systems.AISystem.Interfaces
{
    public interface IAIMovementController : ITotemEffectProvider
    {
        void Reset();
        void MoveTo(Vector3 target, bool inclusive);
        void MoveTo(GameObject target, bool inclusive);
        bool IsMoving();
        void SetSpeedMultiplier(float i);
        void SetTeleportMultiplier(float i);
        WayPoint GetLatestWayPoint();
        Vector2 GetMoveVector();
    }
}
