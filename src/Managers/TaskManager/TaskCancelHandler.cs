/*
 * Subscribes to StartBonusSignal when constructed and unsubscribes on Dispose. Each signal's bonus
 * type is read and discarded, and nothing else happens.
 */
using System;
using Game.Managers.BonusManager.Signals;
using Zenject;

namespace Game.Managers.TaskManager
{
    public class TaskCancelHandler : IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly TaskManager _taskManager;

        public TaskCancelHandler(SignalBus signalBus, TaskManager taskManager)
        {
            _signalBus = signalBus;
            _taskManager = taskManager;

            _signalBus?.Subscribe<StartBonusSignal>(OnBonusStart);
        }
        public void OnBonusStart(StartBonusSignal signal)
        {
            _ = signal.BonusType;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<StartBonusSignal>(OnBonusStart);
        }
    }
}
