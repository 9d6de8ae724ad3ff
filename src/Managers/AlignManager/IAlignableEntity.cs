/*
 * Alignable entity: exposes its Transform and EVirtualLayer, and receives an OnAligned callback.
 */
using Game.Systems.VirtualSortingSystem;
using UnityEngine;

namespace Game.Managers.AlignManager {
    public interface IAlignableEntity {
        Transform GetTransform();
        
        EVirtualLayer GetVirtualSortingLayer();

        void OnAligned();
    }
}
