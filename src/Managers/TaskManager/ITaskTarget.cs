/*
 * Something a task can act on. It combines task state, balance settings, resources and interaction
 * with its GameObject, worker type and count, handle type and required resource stacks.
 */
using Game.Entities;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Interfaces;
using UnityEngine;

namespace Game.Managers.TaskManager
{
    public interface ITaskTarget : ITaskStateProvider, IBalanceSettingsProvider, IResourceProvider, IInteractableTarget
    {
        GameObject GetGameObject();
        EWorkerType GetWorkerType();
        EHandleType GetHandleType();
        int GetWorkerCount();
        ResourceStack[] GetRequireResourceStack();
    }
}
