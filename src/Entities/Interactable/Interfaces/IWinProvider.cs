/*
 * Win contract: the resources to give, a jump to the end state, and a GameObject.
 */
using UnityEngine;
using Game.Entities;

namespace Game.Entities.Interactable.Interfaces {
    public interface IWinProvider {
        ResourceStack[] GetGiveResources();
        void ToEndState();

        GameObject GetGameObject();
    }

}
