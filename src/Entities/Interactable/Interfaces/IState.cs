/*
 * State contract with Init, Enter, Tick and Exit hooks, plus the state's GameObject and position.
 */
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IState {
        void Init();

        void Enter();

        void Tick();

        void Exit();

        GameObject GetGameObject();

        Vector3 GetPosition();

    }
}
