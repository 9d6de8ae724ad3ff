/*
 * Base for states that take in workers and later hand them back out. Spawn and exit positions are
 * stored as offsets and added to the object's position.
 */
using System.Collections.Generic;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Managers.WorkerManager;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;

namespace Game.Entities.Interactable.States
{
    public class DroppableBaseState : BaseState, IDroppableTarget, IWorkerHandlerProvider
    {
        public DroppableSettings DroppableSettings;
        protected int _currentWorkerCount = 0;

        public virtual int GetCurrentWorkerCount()
        {
            return _currentWorkerCount;
        }

        protected List<IAIFacade> _workers = new List<IAIFacade>();

        /// <summary>
        /// Workers come out last in, first out: the most recently added facade is removed and cast
        /// to IWorker. Returns null when none remain.
        /// </summary>
        public IWorker GetWorker()
        {
            IWorker worker = null;
            if (_workers.Count > 0)
            {
                IAIFacade facade = _workers[_workers.Count - 1];
                _workers.Remove(facade);
                worker = (IWorker) facade;
            }

            return worker;
        }

        public Vector3 GetWorkerSpawnPosition()
        {
            return DroppableSettings.SpawnPosition + GetPosition();
        }

        public Vector3 GetWorkerExitPosition(int worker)
        {
            // With no exit positions, every worker leaves at the spawn position.
            if (DroppableSettings.ExitPositions == null || DroppableSettings.ExitPositions.Length == 0)
            {
                return GetWorkerSpawnPosition();
            }

            // Worker numbers wrap around the exit list; with 3 exits, worker 4 uses index 1.
            return DroppableSettings.ExitPositions[worker % DroppableSettings.ExitPositions.Length] + GetPosition();
        }

        public virtual bool IsDroppableState()
        {
            return true;
        }
    }
}
