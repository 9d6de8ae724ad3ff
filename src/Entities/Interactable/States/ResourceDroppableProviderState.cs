/*
 * Drives a producing building that fills its foundation's progress on a timer and, when the timer
 * ends, spawns a droppable resource at the foundation. It then waits until that resource is gone
 * before restarting. Construct requires a ProducingBuildingStateController, takes its Foundation
 * and subscribes to spell signals. While a spell is active, every spawned resource's state
 * receives a matching booster. Timing pauses whenever the building path handler reports no
 * available path. On exit, a resource that is still present has its task cancelled and is moved to
 * its next state.
 */
using System;
using DG.Tweening;
using Game.Effects;
using Game.Entities.Enums;
using Game.Entities.Interactable.Handlers;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.SpellManager.Signals;
using Game.Managers.TaskManager;
using Game.UI.Hint;
using Game.UI.ProducingBar.Signals;
using Game.UI.RoundBar.Signals;
using Game.UI.WorkerProducingBar.Signals;
using ModestTree;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Object = UnityEngine.Object;


namespace Game.Entities.Interactable.States
{
    public class ResourceDroppableProviderState : ResourceProviderState, IResourceDropSettingsProvider
    {
        [Inject]
        private BuildingPathAviabilityHandler _buildingPathAviabilityHandler;

        [Inject]
        private DiContainer _container;

        private Foundation _foundation;

        [Inject]
        private TaskManager _taskManager;

        private bool _isAdditionalDrop;
        /// <summary>
        /// The base Enter calls DropResources, so this flag makes that first call a no-op and
        /// entering spawns nothing.
        /// </summary>
        private bool _isFirstIgnore = true;

        private Game.Managers.AudioManager.PlayableAudio _playableAudio;
        private bool _isResourceDrop;

        private DroppableResource _resource;
        private SpellStartedSignal _spellSignal;
        private ProducingBuildingStateController _stateController;

        public ResourceDropSettings ResourceDropSettings;

        public Vector3 GetStartResourceDropSettings()
        {
            return ResourceDropSettings.StartDropPosition + transform.position;
        }

        public Vector3 GetEndResourceDropSettings()
        {
            // Falls back to EndDropPosition offset by this transform only when the controller or
            // its Foundation is null, because + binds tighter than ??.
            return _stateController?.Foundation?.transform.position ?? ResourceDropSettings.EndDropPosition + transform.position;
        }

        /// <summary>
        /// Acts only while a spell is active, using the last SpellStartedSignal. Value is truncated
        /// to int, so 2.7 gives 2 each of food, gold and wood. Any other spell type is ignored.
        /// </summary>
        private void ApplyAdditionalBonus(BaseState obj)
        {
            if (!_isAdditionalDrop)
                return;

            switch (_spellSignal.SpellType)
            {
                case Managers.SpellManager.ESpellType.Acceleration:
                    obj.AppliedBooster(BoosterType.Acceleration, _spellSignal.Value);
                    break;
                case Managers.SpellManager.ESpellType.AdditionalResources:
                    var stack = new[]
                    {
                        new ResourceStack
                            {ResourceType = EResourceType.Food, EffectType = EResourceEffectType.Food, ResourceCount = (int) _spellSignal.Value},
                        new ResourceStack
                            {ResourceType = EResourceType.Gold, EffectType = EResourceEffectType.Gold, ResourceCount = (int) _spellSignal.Value},
                        new ResourceStack
                            {ResourceType = EResourceType.Wood, EffectType = EResourceEffectType.Wood, ResourceCount = (int) _spellSignal.Value}
                    };
                    obj.AppliedBooster(BoosterType.AdditionalResource, stack);
                    break;
            }
        }

        [Inject]
        public void Construct(IStateController stateController)
        {
            // Any other controller type fails this assertion, and the cast below depends on it.
            Assert.IsType<ProducingBuildingStateController>(stateController,
                "You have wrong type of state controller on object " + transform?.parent?.name + "/" + name);

            _stateController = (ProducingBuildingStateController) stateController;
            _foundation = _stateController.Foundation;

            _signalBus.Subscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus.Subscribe<SpellStopedSignal>(OnSpellStoped);
        }

        private void OnSpellStarted(SpellStartedSignal signal)
        {
            _isAdditionalDrop = true;
            _spellSignal = signal;
        }

        private void OnSpellStoped(SpellStopedSignal signal)
        {
            _isAdditionalDrop = false;
        }

        /// <summary>
        /// Reports MaxValue, so the countdown is never exposed as remaining time.
        /// </summary>
        public override float GetLastTime()
        {
            return float.MaxValue;
        }


        public override void Enter()
        {
            base.Enter();

            // The base Enter fired ProducingStartSignal; it is stopped at once, and progress is
            // shown through the foundation instead.
            _signalBus.Fire(new ProducingStopSignal() {State = this});
        }

        public override void Exit()
        {
            // A resource left from the last drop has its task force-cancelled before it advances
            // to its next state.
            if (_resource != null)
            {
                _taskManager.TryForceCancelTask(_resource);

                _resource.NextState();
            }

            base.Exit();
        }

        public override void OnInteractionStarted()
        {
            base.OnInteractionStarted();
        }

        public override void OnInteractionCancelled()
        {
            base.OnInteractionCancelled();
        }

        /// <summary>
        /// Has two phases: counting down while no resource is out, then waiting for that resource
        /// to disappear.
        /// </summary>
        public override void Tick()
        {
            if (_gameManager.GetCurrentState() == GameState.Gameplay)
                if (!_isResourceDrop)
                {
                    if (_buildingPathAviabilityHandler.IsPathAvailable())
                    {
                        _currentTimeout -= Time.deltaTime * _currentMultiplier;

                        // Progress is 1 minus the remaining fraction; for example, FloatParam0 =
                        // 10 with 4 seconds left gives 0.6.
                        _foundation.SetProgress(1f - _currentTimeout / BalanceSettings.FloatParam0);

                        if (_currentTimeout < 0)
                            DropResources();
                    }

                }
                else
                    if (_resource != null && _resource.IsAlive() || !_buildingPathAviabilityHandler.IsPathAvailable())
                        return;
                    else
                    {
                        // Reached only once the resource is null or no longer alive and the path
                        // is available again.
                        RestartProvider();
                    }
        }

        public override void SetSpeedMultiplier(float multiplier)
        {
            _speedMultiplier = multiplier;
            // Same arithmetic as the base, but fires no speed-changed signal.
            _currentMultiplier = _isFrozen ? 0 : _speedMultiplier;
        }

        protected override void DropResources()
        {
            
            if (_isFirstIgnore)
            {
                _isFirstIgnore = false;
                return;
            }
            _foundation.SetProgress(0f);

            _audioManager.Play(AudioSettings.Special1);

            // The resource is created at the foundation position under the parent, then detached
            // so later moves of the parent do not carry it. Its scale is reset to one after
            // detaching.
            var tmp = _container.InstantiatePrefab(ResourceDropSettings.ResourcePrefab, GetEndResourceDropSettings(),
                Quaternion.identity, transform.parent);
            tmp.transform.parent = null;
            tmp.transform.localScale = Vector3.one;
            var state = tmp.gameObject.transform.GetComponentInChildren<BaseState>();
            ApplyAdditionalBonus(state);
            

            _resource = tmp.GetComponent<DroppableResource>();


            // Any task on the new resource is cancelled before it looks up its last waypoint.
            _taskManager.TryForceCancelTask(_resource);
            _resource.LastFindWayPoint();

            // Setting this stops the countdown in Tick until RestartProvider runs.
            _isResourceDrop = true;
        }

        /// <summary>
        /// Empty, so the timer is not reset on entry or by the base restart path; RestartProvider
        /// is the only place that refills it.
        /// </summary>
        protected override void Restart()
        {
        }

        private void RestartProvider()
        {
            _resource = null;
            _isResourceDrop = false;
            _currentTimeout = BalanceSettings.FloatParam0;
            _foundation.SetProgress(0f);
        }

        public override void OnHintShown(UIHint hint)
        {
            // The hint appears only when there is a cost. If the player holds a toolbox, it shows
            // that one toolbox instead of the full cost.
            if (GetBalanceSettings() != null && GetBalanceSettings().Cost.Length != 0)
            {
                var stack = _resourceManager.HasResource(EResourceType.ToolBox, 1)
                    ? new[]
                    {
                        new ResourceStack
                        {
                            EffectType = EResourceEffectType.ToolBox,
                            ResourceCount = 1,
                            ResourceType = EResourceType.ToolBox
                        }
                    }
                    : GetBalanceSettings().Cost;

                hint.SetType(UIHint.UIHintType.Require)
                    .SetPosition(GetHintPosition(Game.UI.Hint.Interfaces.EHintPositionType.Up))
                    .AddRow(new UIRowDefinitionNegative {Header = "", Resources = stack}).FitToScreen();
            }
        }
    }
}
