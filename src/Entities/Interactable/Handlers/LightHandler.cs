/*
 * Rebroadcasts each light system update as a LightChangeSignal telling whether the position of
 * this entity's current state is lit. The subscription is made in the constructor and removed in
 * Dispose.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Systems.LightSystem;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class LightHandler : IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly LightSystem _lightSystem;
        private readonly IStateController _stateController;

        public LightHandler(SignalBus signalBus, LightSystem lightSystem, IStateController stateController)
        {
            _signalBus = signalBus;
            _lightSystem = lightSystem;
            _stateController = stateController;

            _signalBus.Subscribe<LightSystemUpdated>(OnLightSystemUpdated);
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<LightSystemUpdated>(OnLightSystemUpdated);
        }

        private void OnLightSystemUpdated()
        {
            // The position is read from the current state on every update, so a state change shows
            // up with the next update.
            _signalBus.Fire(new LightChangeSignal
            {
                SignalState = _lightSystem.IsPointLighted(_stateController.GetCurrentState().GetPosition())
            });
        }
    }
}
