/*
 * Installer asset that declares the task lifecycle and creation-failure signals, then binds
 * TaskManager and TaskAudioHandler as non-lazy singletons.
 */
using Game.Managers.TaskManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.TaskManager
{
    [CreateAssetMenu(fileName = "TaskManagerInstaller", menuName = "Installers/TaskManagerInstaller")]
    public class TaskManagerInstaller : ScriptableObjectInstaller<TaskManagerInstaller>
    {
        public float PredictionTimeForNewTask = 1;

        public override void InstallBindings()
        {
            // Zenject requires a signal to be declared before it is fired or subscribed. These
            // declarations cover creation, removal, first worker assignment and status changes.
            Container.DeclareSignal<TaskCreatedSignal>();
            Container.DeclareSignal<TaskRemovedSignal>();
            Container.DeclareSignal<TaskFirstWorkerAssignedSignal>();
            Container.DeclareSignal<TaskStatusChangedSignal>();

            // These four signals report why a task could not be created.
            Container.DeclareSignal<TaskCreationFailedNotEnoughResourcesSignal>();
            Container.DeclareSignal<TaskCreationFailedNotEnoughWorkersSignal>();
            Container.DeclareSignal<TaskCreationFailedPathBlockedSignal>();
            Container.DeclareSignal<TaskCreationFailedNotEnoughFreeWorkersSignal>();

            // Bound without an Id, so this float reaches any float parameter of TaskManager.
            Container.BindInstance(PredictionTimeForNewTask).WhenInjectedInto<TaskManager>();
            // NonLazy creates the instance at startup, and each interface it implements resolves
            // to that same instance.
            Container.BindInterfacesAndSelfTo<TaskManager>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<TaskAudioHandler>().AsSingle().NonLazy();
        }
    }
}
