/*
 * Building that also reports a last-time value and the resources it gives.
 */
using Game.Entities;

namespace Game.Managers.BuildingManager.Interfaces {
    public interface IResourceProviderBuilding: IBuilding {
        float GetLastTime ();
        
        ResourceStack[] GetGiveResources();
    }
}
