/*
 * Reacts to a path-blocked task failure by marking the object that blocks the path. It notifies
 * the object, shows an arrow above it and fades in a trail of pooled sprites along the failed
 * path. A repeat on the same object within 1.5 seconds of real time still notifies it but skips
 * the arrow and the trail.
 */
using System;
using DG.Tweening;
using Game.Effects.FXArrow;
using Game.Entities;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.TaskManager.Signals;
using Game.UI.TaskMarker.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Effects.Handlers
{
    public class TaskPathBlockedHandler : IInitializable, IDisposable
    {
        private readonly FXArrowManager _arrowManager;
        private readonly SignalBus _signalBus;
        private readonly MonoMemoryPool<SpriteRenderer> _spritePool;

        /// <summary>
        /// The last object an arrow was shown for, and when; used only for the 1.5 second throttle.
        /// </summary>
        private GameObject _latestCallObject;
        private float _latestCallTime = 0;
        
        public TaskPathBlockedHandler(SignalBus signalBus, MonoMemoryPool<SpriteRenderer> spritePool,
            FXArrowManager arrowManager)
        {
            _signalBus = signalBus;
            _spritePool = spritePool;
            _arrowManager = arrowManager;
        }

        
        public void Dispose()
        {
            _signalBus?.Unsubscribe<TaskCreationFailedPathBlockedSignal>(OnPathBlocked);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<TaskCreationFailedPathBlockedSignal>(OnPathBlocked);
        }

        private void OnPathBlocked(TaskCreationFailedPathBlockedSignal signal)
        {
            // Scans waypoints from the second-to-last backwards, so the last waypoint is never
            // checked and a path with fewer than two waypoints does nothing. The method returns
            // after the first non-null connected object, so only one object is handled per signal.
            for (var i = signal.Path.WayPoints.Length - 2; i >= 0; i--)
            {
                foreach (var x in signal.Path.WayPoints[i].ConnectedGameObjects)
                {
                    if (x != null)
                    {
                        x.GetComponent<IPlayerNotifyController>()?.NotifyPathBlocked();

                        if (x != _latestCallObject || Time.realtimeSinceStartup - _latestCallTime > 1.5f)
                        {
                            // Uses the task marker position plus one unit up when the object has
                            // an ITaskMarkerPositionProvider, and the object's own position
                            // otherwise.
                            _arrowManager.Show(x.GetComponent<ITaskMarkerPositionProvider>()?.GetTaskMarkerPosition() + Vector3.up ?? x.transform.position);
                            ShowErrorPath(signal.Path);
                            _latestCallTime = Time.realtimeSinceStartup;
                            _latestCallObject = x;
                        }
                        
                        return;
                    }
                }
            }
        }

        private void ShowErrorPath(Game.Managers.PathFinding.Path path)
        {
            var steppedPath = path.GetSteppedPathFull(1);
            for (var i = 0; i < steppedPath.Length - 1; i++)
            {
                var sprite = _spritePool.Spawn();
                sprite.transform.position = steppedPath[i];
                sprite.color = new Color(1, 1, 1, 0);

                // Each sprite starts transparent, waits i times 0.02s, fades in over 0.5s, holds
                // for 1s, fades out over 0.5s and returns to the pool. With 10 path points, 9
                // sprites are shown, and the last one finishes 2.16s after the call.
                DOTween.Sequence()
                    .AppendInterval(i * 0.02f)
                    .Append(sprite.DOFade(1, 0.5f))
                    .AppendInterval(1)
                    .Append(sprite.DOFade(0, 0.5f))
                    .OnComplete(() =>
                    {
                        _spritePool.Despawn(sprite);
                    });
            }
        }
    }
}
