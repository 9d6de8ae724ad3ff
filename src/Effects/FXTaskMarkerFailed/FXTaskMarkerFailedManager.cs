/*
 * Shows a temporary marker over a task target when task creation fails for one of four reasons.
 * The marker is removed when a task is created for that target or after about one second. Markers
 * and their remaining lifetimes are kept in two dictionaries keyed by the same target, so entries
 * must be added and removed together. Removal fades the sprite over 0.3 s before returning it to
 * the pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using Game.Effects.FXDropResources;
using Game.Entities;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Zenject;

namespace Game.Effects.FXTaskMarkerFailed
{
    /// <summary>
    /// A mutable box around a float. Tick can count down through the reference while it enumerates
    /// the dictionary's keys, without writing to the dictionary during enumeration.
    /// </summary>
    internal class FloatWrapper
    {
        public float Value;
    }
    
    public class FXTaskMarkerFailedManager : IInitializable, ITickable, System.IDisposable
    {
        private readonly FXTaskMarkerFailed.Pool _taskMarkerPool;
        private readonly SignalBus _signalBus;

        private readonly Dictionary<ITaskTarget, FXTaskMarkerFailed> _taskMarkers =
            new Dictionary<ITaskTarget, FXTaskMarkerFailed>();
        private readonly Dictionary<ITaskTarget, FloatWrapper> _taskMarkerTimeouts =
            new Dictionary<ITaskTarget, FloatWrapper>();

        public FXTaskMarkerFailedManager(FXTaskMarkerFailed.Pool taskMarkerPool, SignalBus signalBus)
        {
            _taskMarkerPool = taskMarkerPool;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<TaskCreatedSignal>(OnTaskCreated);
            
            foreach (var taskMarker in _taskMarkers)
            {
                _taskMarkerPool.Despawn(taskMarker.Value);
            }
            _taskMarkers.Clear();
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<TaskCreatedSignal>(OnTaskCreated);
            // Each failure reason goes to OnTaskFailed. A target that already has a marker is
            // ignored there, so repeated failures do not restart its countdown.
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughFreeWorkersSignal>(x => OnTaskFailed(x.TaskTarget));
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughResourcesSignal>(x => OnTaskFailed(x.TaskTarget));
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughWorkersSignal>(x => OnTaskFailed(x.TaskTarget));
            _signalBus?.Subscribe<TaskCreationFailedPathBlockedSignal>(x => OnTaskFailed(x.TaskTarget));
        }

        public void Tick()
        {
            // Only the last expired key found in this pass is removed. Any other expired markers
            // go on later frames. The removal waits until after the loop because the dictionaries
            // cannot change while they are being enumerated.
            ITaskTarget forDelete = null;
            foreach (var key in _taskMarkerTimeouts.Keys)
            {
                _taskMarkerTimeouts[key].Value -= UnityEngine.Time.deltaTime;
                if (_taskMarkerTimeouts[key].Value < 0f)
                {
                    forDelete = key;
                }
            }

            if (forDelete != null)
            {
                RemoveMarker(forDelete);
            }
        }

        private void RemoveMarker(ITaskTarget target)
        {
            // Both entries leave the dictionaries at once. A new failure during the 0.3 s fade can
            // therefore spawn a fresh marker while this one is still fading out.
            var marker = _taskMarkers[target];
            _taskMarkers.Remove(target);
            _taskMarkerTimeouts.Remove(target);

            marker.SpriteRenderer.DOFade(0f, .3f).OnComplete(() =>
            {
                _taskMarkerPool.Despawn(marker);
            });
        }

        private void CreateMarker(ITaskTarget target)
        {
            _taskMarkers.Add(target, _taskMarkerPool.Spawn(target));
            // Starts a one-second countdown. Tick reduces it by each frame's deltaTime and removes
            // the marker once it drops below zero.
            _taskMarkerTimeouts.Add(target, new FloatWrapper {Value = 1f});
        }

        private void OnTaskFailed(ITaskTarget target)
        {
            if (!_taskMarkers.ContainsKey(target))
            {
                CreateMarker(target);
            }
        }

        private void OnTaskCreated(TaskCreatedSignal signal)
        {
            // Checks first because RemoveMarker indexes _taskMarkers directly and would throw on a
            // target that has no marker.
            if (_taskMarkers.ContainsKey(signal.Task.GetTarget()))
            {
                RemoveMarker(signal.Task.GetTarget());
            }
        }
    }
}
