/*
 * On every TaskCreatedSignal, tells the new task's target that its task has started, if that
 * target implements IPlayerNotifyController. Initialize subscribes and Dispose unsubscribes, and
 * both do nothing when the SignalBus is null.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Zenject;

namespace Game.Effects.Handlers
{
    public class TaskStartNotifyHandler : IInitializable, IDisposable
    {
        private readonly SignalBus _signalBus;

        public TaskStartNotifyHandler(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<TaskCreatedSignal>(OnTaskCreated);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<TaskCreatedSignal>(OnTaskCreated);

        }
        
        private void OnTaskCreated(TaskCreatedSignal signal)
        {
            (signal.Task.GetTarget() as IPlayerNotifyController)?.NotifyStartTask();
        }
    }
}
