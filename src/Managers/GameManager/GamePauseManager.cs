/*
 * Holds one pause flag and fires GamePauseChangedSignal on every assignment, even when the value
 * does not change.
 */
using Game.Managers.GameManager.Signals;
using Zenject;

namespace Game.Managers.GameManager
{
    public class GamePauseManager
    {
        /// <summary>
        /// Field-injected, so the setter must not run before Zenject has injected this object.
        /// </summary>
        [Inject]
        private SignalBus _signalBus;

        private bool _gamePaused;

        public bool GamePaused
        {
            get => _gamePaused;
            set
            {
                _gamePaused = value;
                _signalBus.Fire(new GamePauseChangedSignal{Flag = value});
            }
        }

        public bool IsPaused()
        {
            return GamePaused;
        }
    }
}
