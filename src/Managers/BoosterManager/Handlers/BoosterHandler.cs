/*
 * Records which booster types were applied, without duplicates, and runs one booster pass. Start
 * fires the start signal with that list and waits for the stop signal, which unsubscribes and
 * invokes the caller's callback. Clear resets the list and the callback for the next pass.
 */
using System;
using System.Collections.Generic;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BoosterManager.Signals;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Game.Managers.BoosterManager.Handlers
{
    public class BoosterHandler : IDisposable
    {
        private readonly SignalBus _signalBus;

        private readonly List<BoosterType> _boostersList = new List<BoosterType>();
        private Action _callbackAction;
        public BoosterHandler(SignalBus signalBus)
        {
            _signalBus = signalBus;
            
            _signalBus?.Subscribe<BoosterAppliedSignal>(OnBoosterApplied);
        }

        public void Start(Action successAction)
        {
            // Subscribing before firing lets a stop signal raised during the Fire call still reach
            // Stop.
            _callbackAction = successAction;
            
            // подписка на сигнал остановки бустеров
            _signalBus?.Subscribe<BoostersStopAppliedSignal>(Stop);
            
            // стрельба сигнала для запуска бустеров
            _signalBus?.Fire(new BoostersStartAppliedSignal { ListBoosterType = _boostersList });
        }
        
        public void Stop()
        {
            // отписка от сигнала остановки бустеров
            _signalBus?.Unsubscribe<BoostersStopAppliedSignal>(Stop);
            // Stop has already unsubscribed, so a later stop signal cannot run the callback a
            // second time.
            _callbackAction.Invoke();
        }

        public void OnBoosterApplied(BoosterAppliedSignal signal)
        {
            var type = signal.BoosterType;
            // The Contains check keeps each type once, even if the same booster is applied
            // repeatedly.
            if(!_boostersList.Contains(type))
                _boostersList.Add(type);
        }
        
        public void Clear()
        {
            _boostersList.Clear();
            _callbackAction = null;
        }
        
        public void Dispose()
        {
            _signalBus?.Unsubscribe<BoosterAppliedSignal>(OnBoosterApplied);
        }
    }
}
