/*
 * Registers a worker with the worker manager once it can reach its building, driven by a
 * three-state machine. The first switch to PreGameplay or Gameplay moves Initialize to
 * WaitingForPath and makes an attempt at once, and each later PathChangedSignal retries while the
 * handler is waiting. An attempt registers the worker and ends in Initialized when no building
 * serves its type, when either waypoint is missing, or when the path search returns Ok. Entering
 * Gameplay also plays the Welcome animation and fires PathChangedSignal.
 */
using Game.Managers.BuildingManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.PathFinding;
using Game.Managers.PathFinding.Interfaces;
using Game.Managers.PathFinding.Signals;
using Game.Managers.WorkerManager;
using Game.Systems.AISystem.Enums;
using Zenject;

namespace Game.Entities.Worker.Handlers
{
    public class WorkerGameStartHandler : System.IDisposable
    {
        private readonly BuildingManager _buildingManager;
        private readonly SignalBus       _signalBus;
        private readonly IPathGraph      _pathGraph;
        private readonly WorkerFacade    _workerFacade;
        private readonly WorkerManager   _workerManager;
        /// <summary>
        /// The state only moves forward, so RegisterWorker runs at most once per handler.
        /// </summary>
        private          EState          _state = EState.Initialize;

        public WorkerGameStartHandler(SignalBus signalBus, WorkerFacade workerFacade, WorkerManager workerManager, BuildingManager buildingManager, IPathGraph pathGraph)
        {
            _signalBus = signalBus;
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<PathChangedSignal>(OnPathChanged);
            _workerFacade    = workerFacade;
            _workerManager   = workerManager;
            _buildingManager = buildingManager;
            _pathGraph       = pathGraph;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<PathChangedSignal>(OnPathChanged);
        }

        private void OnPathChanged()
        {
            // Path changes are ignored outside WaitingForPath, both before the first game state
            // switch and after registration.
            if(_state == EState.WaitingForPath)
            {
                var building = _buildingManager.GetBuildingForWorkerType(_workerFacade.GetWorkerType());
                if(building != null)
                {
                    var buildingWaypoint = _pathGraph.GetWayPoint(building.GetGameObject());
                    var workerWaypoint   = _pathGraph.GetWayPoint(_workerFacade.GetGameObject().transform.position);
                    if(buildingWaypoint != null && workerWaypoint != null)
                    {
                        // The search runs from the building's waypoint to the worker's. Only an Ok
                        // status registers the worker; any other status keeps it waiting.
                        var pathResult = _pathGraph.SearchPath(_pathGraph.GetWayPointIndex(buildingWaypoint.gameObject),
                                                               _pathGraph.GetWayPointIndex(workerWaypoint.gameObject));
                        if(pathResult.PathStatus == Path.EPathStatus.Ok)
                        {
                            _workerManager.RegisterWorker(_workerFacade);
                            _state = EState.Initialized;
                        }
                    }
                    else
                    {
                        _workerManager.RegisterWorker(_workerFacade);
                        _state = EState.Initialized;
                    }
                }
                else
                {
                    _workerManager.RegisterWorker(_workerFacade);
                    _state = EState.Initialized;
                }
            }
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Only the first matching state change counts, because later ones find _state already
            // past Initialize.
            if((signal.NewGameState == GameState.PreGameplay || signal.NewGameState == GameState.Gameplay) && _state == EState.Initialize)
            {
                _state = EState.WaitingForPath;
                OnPathChanged();
            }
            if(signal.NewGameState == GameState.Gameplay)
            {
                _workerFacade.GetAnimationController().SetState(EAIAnimationState.Welcome);
                // This fire reaches every PathChangedSignal subscriber, this handler included, so
                // a worker still waiting retries right after the state change.
                _signalBus?.Fire<PathChangedSignal>(new PathChangedSignal());
            }
        }

        private enum EState
        {
            Initialize,
            WaitingForPath,
            Initialized
        }
    }
}
