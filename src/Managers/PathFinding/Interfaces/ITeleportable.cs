/*
 * Teleportable contract: teleport an IAIFacade, assign an ITeleport, and an IsTeleport query.
 */
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;

namespace Game.Managers.PathFinding.Interfaces {
    public interface ITeleportable {
        void Teleporting (IAIFacade aiFacade);

        void SetTeleport(ITeleport teleport);

        bool IsTeleport();
    }
}
