using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Zenject;

namespace Game.Entities.Worker.Handlers
{
    /// <summary>
    /// Cancels the worker's current task when the game enters GameOver.
    /// </summary>
    public class WorkerGameOverHandler : System.IDisposable
    {
        private readonly SignalBus    _signalBus;
        private readonly WorkerFacade _workerFacade;

        public WorkerGameOverHandler(SignalBus signalBus, WorkerFacade workerFacade)
        {
            _signalBus    = signalBus;
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _workerFacade = workerFacade;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if(signal.NewGameState == GameState.GameOver)
            {
                _workerFacade.CancelTask();
            }
        }
    }
}
