/*
 * Two ResourceStack queries: the consumed resources and all consumed resources.
 */
using Game.Entities;

namespace Game.Interfaces {
    public interface IResourceConsumer {
        ResourceStack[] GetConsumedResources ();

        ResourceStack[] GetAllConsumedResources ();
    }
}
