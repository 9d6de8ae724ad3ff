/*
 * Provided resources in three variants (plain, for the deadlock manager, and with additional),
 * plus the DropResources.
 */
using Game.Entities;

namespace Game.Interfaces {
    public interface IResourceProvider {
        ResourceStack[] GetProvidedResources ();

        ResourceStack[] GetProvidedResourcesForDeadlockManager ();

        ResourceStack[] GetProvidedResourcesWithAdditional ();
        
        DropResources GetDropResources();
    }
}
