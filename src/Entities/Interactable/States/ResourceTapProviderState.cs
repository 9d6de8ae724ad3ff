/*
 * Runs a timed provider that spawns a tappable resource object, throws it along an arc and waits
 * until it is gone before timing the next one. The base Enter already calls the DropResources
 * override, so a resource is spawned on entry and the timer first starts once that resource
 * disappears. Progress is reported through RestoreableTap signals instead of the producing bar.
 * Task created and removed signals for tasks that target the parent object show or hide the tap
 * indicator. Exit and Dispose both remove these subscriptions.
 */
using System;
using DG.Tweening;
using Game.Effects;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Managers.AudioManager;
using Game.Managers.GameManager;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.UI.ProducingBar.Signals;
using Game.UI.RoundBar.Signals;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States
{
    public class ResourceTapProviderState : ResourceProviderState, IResourceDropSettingsProvider, IDisposable
    {
        [Inject]
        protected DiContainer _container;

        protected bool _isResourceDrop;
        protected PlayableAudio _playableAudio;

        protected ISpawnProvider _resource;

        public ResourceDropSettings ResourceDropSettings;

        public void Dispose()
        {
            _signalBus.TryUnsubscribe<TaskCreatedSignal>(OnTaskCreated);
            // TryUnsubscribe tolerates a missing subscription, so running both Exit and Dispose is
            // harmless.
            _signalBus.TryUnsubscribe<TaskRemovedSignal>(OnTaskRemoved);
        }

        public override void Exit()
        {
            base.Exit();

            _signalBus.TryUnsubscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus.TryUnsubscribe<TaskRemovedSignal>(OnTaskRemoved);
        }

        public Vector3 GetStartResourceDropSettings()
        {
            return ResourceDropSettings.StartDropPosition + transform.position;
        }

        public Vector3 GetEndResourceDropSettings()
        {
            // Unlike the droppable provider, there is no foundation fallback here.
            return ResourceDropSettings.EndDropPosition + transform.position;
        }

        public override float GetLastTime()
        {
            return float.MaxValue;
        }

        public override void Enter()
        {
            base.Enter();

            // The base Enter fired ProducingStartSignal; this state uses the RestoreableTap
            // signals instead.
            _signalBus.Fire(new ProducingStopSignal() {State = this});

            _signalBus.Subscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus.Subscribe<TaskRemovedSignal>(OnTaskRemoved);
        }

        public override void Tick()
        {
            if (_gameManager.GetCurrentState() == GameState.Gameplay)
                if (!_isResourceDrop)
                {
                    // Counts down only while no spawned resource is outstanding.
                    _currentTimeout -= Time.deltaTime * _currentMultiplier;

                    if (_currentTimeout < 0)
                    {
                        _signalBus.Fire(new RestoreableTapStopSignal() {ResourceTapProviderState = this});

                        DropResources();
                    }
                }
                else
                {
                    // The provider waits as long as the spawned object is alive, then restarts.
                    if (_resource != null && _resource.IsAlive())
                    {
                        return;
                    }

                    RestartProvider();
                }
        }

        public void OnTaskCreated(TaskCreatedSignal signal)
        {
            // Compares against the parent's game object, so only tasks aimed at this building
            // toggle the indicator.
            if (signal.Task.GetTarget().GetGameObject() == transform.parent.gameObject)
            {
                _signalBus.Fire(new RestoreableTapHideSignal {ResourceTapProviderState = this, _isShowing = true});
            }
        }

        public void OnTaskRemoved(TaskRemovedSignal signal)
        {
            if (signal.Task.GetTarget().GetGameObject() == transform.parent.gameObject)
            {
                _signalBus.Fire(new RestoreableTapHideSignal {ResourceTapProviderState = this, _isShowing = false});
            }
        }
        
        public override void SetSpeedMultiplier(float multiplier)
        {
            _speedMultiplier = multiplier;
            _currentMultiplier = _isFrozen ? 0 : _speedMultiplier;

            _signalBus.Fire(new RestoreableTapSpeedChangedSignal
            {
                Value = _currentMultiplier,
                State = this
            });
        }


        protected override void DropResources()
        {
            _audioManager.Stop(_playableAudio);
            _audioManager.Play(AudioSettings.Finish);

            // The resource is spawned at the start point under the parent and then detached, so
            // the tween below moves it in world space.
            var tmp = _container.InstantiatePrefab(ResourceDropSettings.ResourcePrefab, GetStartResourceDropSettings(),
                Quaternion.identity, transform.parent);
            tmp.transform.parent = null;

            _resource = tmp.GetComponent<ISpawnProvider>();

            var resourceTap = tmp.GetComponent<ResourceTap>();
            if (resourceTap)
            {
                resourceTap.SetOverrideIcon(ResourceDropSettings.OverrideIcon);
                resourceTap.SetResourceStack(GetProvidedResources());
            }

            // The arc peaks above the midpoint of the start and end offsets, raised by a quarter
            // of that midpoint's squared length. For example, a start of (0,0,0) and an end of
            // (2,0,0) give a midpoint of (1,0,0), raised by 0.25.
            Vector3 middlePoint = (ResourceDropSettings.StartDropPosition + ResourceDropSettings.EndDropPosition) / 2;
            DOTween.Sequence().Append(tmp.transform.DOPath(new[]
                {
                    middlePoint + transform.position + Vector3.up * (middlePoint.sqrMagnitude / 4),
                    GetEndResourceDropSettings()
                }, 0.4f, PathType.CatmullRom,
                PathMode.Full3D));

            _isResourceDrop = true;
        }

        /// <summary>
        /// Empty, so the timer is refilled only by RestartProvider after the resource is gone.
        /// </summary>
        protected override void Restart()
        {
        }

        protected void RestartProvider()
        {
            _resource = null;
            _isResourceDrop = false;
            _currentTimeout = BalanceSettings.FloatParam0;

            // Each new cycle restarts the tap bar with the full duration and the current effective
            // speed.
            _signalBus.Fire(new RestoreableTapStartSignal()
            {
                ResourceTapProviderState = this,
                Value = BalanceSettings.FloatParam0,
                Speed = _currentMultiplier
            });
        }
    }
}
