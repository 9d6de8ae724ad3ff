/*
 * Holds a worker's plain state: the type fixed at construction, a state that starts as Free, and a
 * current task that stays null until SetCurrentTask.
 */
using Game.Managers.TaskManager;
using Game.Entities.Enums;

namespace Game.Entities.Worker
{
    public class WorkerModel
    {
        private readonly EWorkerType _workerType;
        private Task _currentTask;
        /// <summary>
        /// Starts as Free; WorkerFacade moves it among Waiting, InBuilding and Free.
        /// </summary>
        private EWorkerState _workerState = EWorkerState.Free;

        public WorkerModel(EWorkerType workerType)
        {
            _workerType = workerType;
        }

        public EWorkerType GetWorkerType()
        {
            return _workerType;
        }

        public void SetWorkerState(EWorkerState state)
        {
            _workerState = state;
        }

        public EWorkerState GetWorkerState()
        {
            return _workerState;
        }

        public void SetCurrentTask(Task task)
        {
            _currentTask = task;
        }

        public Task GetCurrentTask()
        {
            return _currentTask;
        }
    }
}
