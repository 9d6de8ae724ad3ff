/*
 * Turns the four task-creation failure signals into a failed-task notice on the task's target.
 * Initialize subscribes one handler per signal type and Dispose removes the same four. Each
 * handler passes its matching ETaskFailedReason to the target only when the target implements
 * IPlayerNotifyController; other targets get nothing.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Zenject;

namespace Game.Effects.Handlers
{
    public class TaskFailedNotifyHandler : IInitializable, IDisposable
    {
        private readonly SignalBus _signalBus;
        
        public TaskFailedNotifyHandler(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        /// <summary>
        /// These must be the same method groups used in Initialize, since unsubscription matches by
        /// delegate.
        /// </summary>
        public void Dispose()
        {
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughFreeWorkersSignal>(OnTaskCreationFailedNotEnoughFreeWorkers);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnTaskCreationFailedNotEnoughResources);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughWorkersSignal>(OnTaskCreationFailedNotEnoughWorkers);
            _signalBus?.Unsubscribe<TaskCreationFailedPathBlockedSignal>(OnTaskCreationFailedPathBlocked);
        }

        /// <summary>
        /// The null-conditional calls turn a missing SignalBus into a no-op rather than an error.
        /// </summary>
        public void Initialize()
        {
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughFreeWorkersSignal>(OnTaskCreationFailedNotEnoughFreeWorkers);
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnTaskCreationFailedNotEnoughResources);
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughWorkersSignal>(OnTaskCreationFailedNotEnoughWorkers);
            _signalBus?.Subscribe<TaskCreationFailedPathBlockedSignal>(OnTaskCreationFailedPathBlocked);
        }
        
        /// <summary>
        /// TaskPathBlockedHandler and TaskNotEnoughResourcesHandler, which the effects installer
        /// binds next to this class, also handle the path-blocked and not-enough-resources signals,
        /// so one failure can trigger several effects.
        /// </summary>
        private void OnTaskCreationFailedPathBlocked(TaskCreationFailedPathBlockedSignal signal)
        {
            (signal.TaskTarget as IPlayerNotifyController)?.NotifyFailedTask(ETaskFailedReason.PathBlocked);
        }

        private void OnTaskCreationFailedNotEnoughFreeWorkers(TaskCreationFailedNotEnoughFreeWorkersSignal signal)
        {
            (signal.TaskTarget as IPlayerNotifyController)?.NotifyFailedTask(ETaskFailedReason.NotEnoughFreeWorkers);
        }
        
        private void OnTaskCreationFailedNotEnoughWorkers(TaskCreationFailedNotEnoughWorkersSignal signal)
        {
            (signal.TaskTarget as IPlayerNotifyController)?.NotifyFailedTask(ETaskFailedReason.NotEnoughWorkers);
        }

        private void OnTaskCreationFailedNotEnoughResources(TaskCreationFailedNotEnoughResourcesSignal signal)
        {
            (signal.TaskTarget as IPlayerNotifyController)?.NotifyFailedTask(ETaskFailedReason.NotEnoughResources);
        }

        private void OnTaskCreated(Task obj)
        {
            (obj.GetTarget() as IPlayerNotifyController)?.NotifyStartTask();
        }
    }
}
