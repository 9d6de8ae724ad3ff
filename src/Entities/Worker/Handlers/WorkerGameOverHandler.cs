using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.TaskManager;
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
        private readonly TaskManager  _taskManager;

        public WorkerGameOverHandler(SignalBus signalBus, WorkerFacade workerFacade, TaskManager taskManager)
        {
            _taskManager  = taskManager;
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
                // The order is cancelled in the task manager too (which frees its workers), so its
                // target can be ordered again when extra time revives the level.
                var task = _taskManager.GetTaskForWorker(_workerFacade);
                if (task == null || !_taskManager.TryForceCancelTask(task.GetTarget()))
                    _workerFacade.CancelTask();
            }
        }
    }
}
