/*
 * Supplies the ResourceStack array used for attention.
 */
using Game.Entities;

namespace Game.Interfaces {
    public interface IResourceAttentionProvider {
        ResourceStack[] GetProvidedResourcesForAttention();
    }
}
