/*
 * Game state that hands control to a BoosterHandler. Once the handler reports completion, it
 * returns to Gameplay and fires an UpdateBonusSignal for BonusType.MultifunctionalHammer.
 */
using Game.Managers.BoosterManager.Handlers;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Zenject;

namespace Game.Managers.GameManager.States
{
    public class BoosterApplyingState : GameStateEntity
    {
        private readonly GameManager _gameManager;
        private readonly BoosterHandler _boosterHandler;
        private readonly SignalBus _signalBus;

        [System.Serializable]
        public class Settings
        {

        }

        public class Factory : PlaceholderFactory<BoosterApplyingState> { }

        public BoosterApplyingState(GameManager gameManager, BoosterHandler boosterHandler, SignalBus signalBus)
        {
            _boosterHandler = boosterHandler;
            _gameManager = gameManager;
            _signalBus = signalBus;
        }
    
        public override void Start()
        {
            // Without a handler nothing runs, and this state stays active until something else
            // changes it. Inside the callback, ChangeState disposes this state first, so the
            // handler is cleared before the bonus signal fires.
            _boosterHandler?.Start(() =>
            {
                _gameManager.ChangeState(GameState.Gameplay);
                _signalBus.Fire(new UpdateBonusSignal{BonusType = BonusType.MultifunctionalHammer});
            });
        }
    
        public override void Dispose()
        {
            _boosterHandler?.Clear();
        }
    }
}
