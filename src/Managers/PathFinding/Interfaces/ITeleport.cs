/*
 * Notifies a teleport that an IAIFacade was teleported.
 */
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;

namespace Game.Managers.PathFinding.Interfaces {
    public interface ITeleport {
        void Teleported (IAIFacade aiFacade);
    }
}
