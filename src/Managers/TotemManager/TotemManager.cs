/*
 * Keeps a running multiplier for each totem type and pushes it to workers and the interaction bar.
 * Each TotemEffectStartedSignal adds its value to the stored multiplier and reapplies that type to
 * every existing worker. WorkerCreatedSignal applies all current multipliers to the new worker, so
 * workers that spawn late match earlier ones. Subscriptions are made in the constructor and
 * dropped in Dispose.
 */
using System;
using System.Collections.Generic;
using Game.Entities.Enums;
using Game.Entities.Worker;
using Game.Managers.TotemManager.Signals;
using Game.Managers.WorkerManager;
using Game.Managers.WorkerManager.Signals;
using Game.UI.InteractionBar;
using UnityEngine;
using Zenject;

namespace Game.Managers.TotemManager
{
    public class TotemManager : IDisposable
    {
        /// <summary>
        /// Seeded with 1 for every enum value, so lookups never miss and every multiplier starts
        /// neutral.
        /// </summary>
        private readonly Dictionary<ETotemType, float> _dictionaryTotemValues = new Dictionary<ETotemType, float>();
        private readonly InteractionBarManager _interactionBarManager;

        private readonly SignalBus _signalBus;
        private readonly WorkerManager.WorkerManager _workerManager;

        [Inject]
        public TotemManager(SignalBus signalBus, WorkerManager.WorkerManager workerManager,
            InteractionBarManager interactionBarManager)
        {
            _signalBus = signalBus;
            _workerManager = workerManager;
            _interactionBarManager = interactionBarManager;

            foreach (ETotemType type in Enum.GetValues(typeof(ETotemType))) _dictionaryTotemValues.Add(type, 1f);

            _signalBus?.Subscribe<TotemEffectStartedSignal>(OnTotemEffectStarted);
            _signalBus?.Subscribe<WorkerCreatedSignal>(OnWorkerCreated);
        }

        public void OnTotemEffectStarted(TotemEffectStartedSignal signal)
        {
            Debug.Log($"{signal.TotemType} {signal.Value}");
            // Effects stack by addition; e.g. Speed totems of 0.2 and 0.3 give 1 + 0.2 + 0.3 =
            // 1.5.
            _dictionaryTotemValues[signal.TotemType] += signal.Value;
            foreach(var worker in _workerManager.GetAllWorkers())
                ApplyTotemEffectWorker(worker, signal.TotemType);
            ApplyTotemEffectBars(signal.TotemType);
        }

        public void OnWorkerCreated(WorkerCreatedSignal signal)
        {
            foreach (var type in _dictionaryTotemValues.Keys)
                ApplyTotemEffectWorker(signal.Worker, type);
        }

        /// <summary>
        /// Only WorkerFacade instances are updated; other IWorker types are skipped, as are totem
        /// types without a case here.
        /// </summary>
        private void ApplyTotemEffectWorker(IWorker worker, ETotemType type)
        {
            switch (type)
            {
                case ETotemType.Speed:
                    (worker as WorkerFacade)?.WorkerMovementController.SetTotemMultiplier(_dictionaryTotemValues[type]);
                    break;
                case ETotemType.Interact:
                    (worker as WorkerFacade)?.WorkerController.SetTotemMultiplier(_dictionaryTotemValues[type]);
                    break;
            }
        }

        /// <summary>
        /// Only the Interact multiplier reaches the interaction bar.
        /// </summary>
        private void ApplyTotemEffectBars(ETotemType type)
        {
            switch (type)
            {
                case ETotemType.Interact:
                    _interactionBarManager.TotemMultiplier = _dictionaryTotemValues[type];
                    break;
            }
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<TotemEffectStartedSignal>(OnTotemEffectStarted);
            _signalBus?.Unsubscribe<WorkerCreatedSignal>(OnWorkerCreated);
        }
    }
}
