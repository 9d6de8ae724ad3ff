/*
 * Keeps a row of icons for a building's workers. Each created worker takes a free icon, and each
 * removed worker's icon is hidden and freed. Exit and enter signals switch an icon between its
 * disabled and enabled look. After each change, SortIcons rebuilds the map so enabled icons come
 * before disabled ones, and moves each icon to the building's slot for its index.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable.Components.Signals;
using Game.Helpers;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Components
{

    public class WorkerIconController : MonoBehaviour
    {
        private WorkerIcon[] _workerIcons;
        private WorkerBuilding _workerBuilding;
        private SignalBus _signalBus;
        /// <summary>
        /// Maps each worker to its icon; an icon is free when it is not a value here.
        /// </summary>
        private Dictionary<Managers.WorkerManager.IWorker, WorkerIcon> _dictionary;

        [Inject]
        public void Construct(WorkerIcon[] workerIcons, StateController workerBuilding, SignalBus signalBus)
        {
            _workerIcons = workerIcons;
            _workerBuilding = workerBuilding as WorkerBuilding;
            _signalBus = signalBus;

            _dictionary = new Dictionary<Managers.WorkerManager.IWorker, WorkerIcon>();

            _workerIcons.ForEach(x => x.Unvisible());

            // Handler names differ from signal names: removed calls OnWorkerExit, created calls
            // OnWorkerEnter, exit calls OnWorkerBusy and enter calls OnWorkerFree.
            _signalBus.Subscribe<WorkerRemovedSignal>(OnWorkerExit);
            _signalBus.Subscribe<WorkerCreatedSignal>(OnWorkerEnter);
            _signalBus.Subscribe<WorkerExitSignal>(OnWorkerBusy);
            _signalBus.Subscribe<WorkerEnterSignal>(OnWorkerFree);
        }

        private WorkerIcon GetUnusedIcon()
        {
            // Returns the first unassigned icon in child order, or null when every icon is in use.
            return _workerIcons.ToList().Find(x => !_dictionary.ContainsValue(x));
        }

        public void OnWorkerEnter(WorkerCreatedSignal signal)
        {
            var worker = signal.Worker;

            if (!_dictionary.ContainsKey(worker))
            {
                WorkerIcon workerIcon = GetUnusedIcon();
                // Placed at the next slot for now; SortIcons right after may move it.
                workerIcon.SetParametrs(_workerBuilding.GetPositionWorkerIcon(_dictionary.Count), worker.GetIconStack());
                workerIcon.Enable();

                _dictionary.Add(worker, workerIcon);
            }
            else
            {
                // A repeated creation signal re-enables the existing icon instead of taking a
                // second one.
                _dictionary[worker].Enable();
            }
            
            SortIcons();
        }

        public void OnWorkerExit(WorkerRemovedSignal signal)
        {
            var worker = signal.Worker;

            if (_dictionary.ContainsKey(worker))
            {
                _dictionary[worker].Unvisible();
                _dictionary.Remove(worker);
            }
            
            SortIcons();
        }

        public void OnWorkerBusy(WorkerExitSignal signal)
        {
            var worker = signal.Worker;

            if (_dictionary.ContainsKey(worker))
            {
                _dictionary[worker]?.Disable();
                SortIcons();
            }
        }

        public void OnWorkerFree(WorkerEnterSignal signal)
        {
            var worker = signal.Worker;

            if (_dictionary.ContainsKey(worker))
            {
                _dictionary[worker]?.Enable();
                SortIcons();

            }
        }


        private void SortIcons()
        {
            List<Managers.WorkerManager.IWorker> key = new List<Managers.WorkerManager.IWorker>();
            List<WorkerIcon> value = new List<WorkerIcon>();

            foreach (KeyValuePair<Managers.WorkerManager.IWorker, WorkerIcon> kv in _dictionary.ToArray())
            {
                if (kv.Value.State == WorkerIcon.EState.Enable)
                {
                    // Enabled entries are inserted at the front, which reverses their visiting
                    // order; disabled entries are appended. Example: A enabled, B disabled and C
                    // enabled, visited in that order, give C, A, B at slots 0, 1 and 2.
                    key.Insert(0, kv.Key);
                    value.Insert(0, kv.Value);

                }
                else
                {
                    key.Add(kv.Key);
                    value.Add(kv.Value);
                }
            }

            // The map is refilled with the same pairs; each slot comes from the list index, not
            // from the map.
            _dictionary.Clear();

            for (int i = 0; i < value.Count; i++)
            {
                value[i].SetPosition(_workerBuilding.GetPositionWorkerIcon(i));
                _dictionary.Add(key[i], value[i]);
            }
        }

        private void OnDestroy()
        {
            _signalBus?.Unsubscribe<WorkerRemovedSignal>(OnWorkerExit);
            _signalBus?.Unsubscribe<WorkerCreatedSignal>(OnWorkerEnter);
            _signalBus?.Unsubscribe<WorkerEnterSignal>(OnWorkerFree);
            _signalBus?.Unsubscribe<WorkerExitSignal>(OnWorkerBusy);
        }
    }
}
