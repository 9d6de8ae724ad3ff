/*
 * Shows one of four icons over a building (build possible or not, update possible or not) and
 * animates it, driven only by signals. Construct stores its dependencies, subscribes its handlers,
 * hides every icon and starts a pop on the possible-update icon. Each handler records one
 * condition: resource availability, path availability, a pending task for this building, frozen
 * state, the hammer bonus or the building stage. UpdateAvailability then picks the icons for the
 * current stage. StartJumping plays a one-shot pop that hands over to the endless bob loop in
 * Jumping, and both kinds of sequence are tracked per renderer so that a restart can kill the old
 * one.
 */
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using DG.Tweening;
using Random = UnityEngine.Random;

namespace Game.Entities.Interactable.Components
{
    public class BuildingStateIcon : MonoBehaviour
    {
        /// <summary>
        /// Building stage set by OnStateChanged. IsLastState is checked first, so Last wins if the
        /// controller also reports the spot state; anything that is neither last nor spot is
        /// Medium.
        /// </summary>
        internal enum EState
        {
            Spot,
            Medium,
            Last,
        }

        /// <summary>
        /// Endless bob loops built by Jumping, keyed by renderer. Jumping kills and removes any
        /// existing entry before adding, so each renderer has at most one loop.
        /// </summary>
        private readonly Dictionary<SpriteRenderer, Sequence> _currentJumpingSequences = new Dictionary<SpriteRenderer, Sequence>();
        /// <summary>
        /// Pop sequences built by StartJumping, keyed by renderer. An entry that is still playing
        /// blocks a new pop for that renderer.
        /// </summary>
        private readonly Dictionary<SpriteRenderer, Sequence> _currentStartJumpingSequences = new Dictionary<SpriteRenderer, Sequence>();

        /// <summary>
        /// Last flag from ResourcesAviabilityChangedSignal; it chooses the possible or the
        /// unpossible variant of an icon.
        /// </summary>
        private bool _isAvailable;
        /// <summary>
        /// True while the multifunctional hammer bonus is in effect here; it keeps the build icon
        /// and the update icon hidden.
        /// </summary>
        private bool _isHammerBonusApplying;
        /// <summary>
        /// True once the hammer bonus has started, even if it could not yet apply because the path
        /// was unavailable; OnUpdateBonus can apply it later.
        /// </summary>
        private bool _isHammerBonusStarted;
        private bool _isPathAvailable;
        /// <summary>
        /// True while a task targets this building; UpdateAvailability does nothing while it is
        /// set, so the icons hidden by OnTaskCreated stay hidden.
        /// </summary>
        private bool _isTask;

        private ITaskTarget _iTaskTarget;
        private Sequence _jumpTweenSequence;

        /// <summary>
        /// The four icon renderers are bound by BuildingStateIconInstaller under these ids.
        /// </summary>
        [Inject(Id = "PossibleBuild")]
        private SpriteRenderer _possibleBuild;

        [Inject(Id = "PossibleUpdate")]
        private SpriteRenderer _possibleUpdate;
        private ResourceManager _resourceManager;
        private SignalBus _signalBus;
        private EState _state;
        private IStateController _stateController;

        [Inject(Id = "UnpossibleBuild")]
        private SpriteRenderer _unpossibleBuild;

        [Inject(Id = "UnpossibleUpdate")]
        private SpriteRenderer _unpossibleUpdate;

        [Inject]
        public void Construct(IStateController stateController,
            SignalBus signalBus,
            ITaskTarget iTaskTarget,
            ResourceManager resourceManager)
        {
            _stateController = stateController;
            _signalBus = signalBus;
            _iTaskTarget = iTaskTarget;
            _resourceManager = resourceManager;

            // Every subscription made here is undone in OnDestroy.
            _signalBus?.Subscribe<StateChangedSignal>(OnStateChanged);
            _signalBus.Subscribe<PathAviabilityChangedSignal>(OnPathChanged);
            _signalBus.Subscribe<ResourceChangedSignal>(OnResourceChanged);
            _signalBus.Subscribe<ResourcesAviabilityChangedSignal>(OnResourcesAviabilityChanged);

            _signalBus.Subscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus.Subscribe<TaskRemovedSignal>(OnTaskRemoved);

            _signalBus.Subscribe<FrozenStateChangedSignal>(OnFrozenStateCanged);

            _signalBus.Subscribe<StartBonusSignal>(OnStartBonus);
            _signalBus.Subscribe<CancelBonusSignal>(OnCancelBonus);
            _signalBus.Subscribe<StopBonusSignal>(OnStopBonus);
            _signalBus.Subscribe<UpdateBonusSignal>(OnUpdateBonus);

            // All icons start hidden until signals report the stage and availability.
            HideAll();

            // The pop is followed by a bob loop of four 0.25 s moves (1 s in all) and then a 3 s
            // pause per cycle.
            StartJumping(_possibleUpdate, 3, .25f);
        }


        /// <summary>
        /// Raises the material's "_Flash" float to 0.5 over 0.4 s, then drops it to 0 over 0.15 s.
        /// The call is skipped while any tween already targets that material, so repeated calls
        /// don't stack flashes.
        /// </summary>
        private void PunchFlash(SpriteRenderer renderer)
        {
            if (!DOTween.IsTweening(renderer.material))
            {
                DOTween.Sequence()
                    .Append(renderer.material.DOFloat(.5f, "_Flash", .4f))
                    .Append(renderer.material.DOFloat(0, "_Flash", .15f));
            }
        }

        private void Jump(SpriteRenderer renderer)
        {
            if (_jumpTweenSequence == null || !_jumpTweenSequence.IsPlaying())
            {
                _jumpTweenSequence = DOTween.Sequence();

                _jumpTweenSequence.Append(
                    renderer.transform.DOMoveY(renderer.transform.position.y + .3f, .125f));
                _jumpTweenSequence.Append(
                    renderer.transform.DOMoveY(renderer.transform.position.y, .125f));
            }
        }

        /// <summary>
        /// Builds the endless bob: two hops of 0.12 units up and back, each move lasting multiplier
        /// seconds, then a pause of delay seconds, looping forever. With multiplier 0.25 and delay
        /// 3, each cycle is 1 s of hopping followed by 3 s of rest.
        /// </summary>
        private void Jumping(SpriteRenderer renderer, float delay, float multiplier = .5f)
        {
            // The old loop is killed and removed before Add, because Dictionary.Add throws on a
            // duplicate key.
            if (_currentJumpingSequences.ContainsKey(renderer))
            {
                _currentJumpingSequences[renderer].Kill();
                _currentJumpingSequences.Remove(renderer);
            }

            // The start position is captured once. The move targets are absolute, and OnKill puts
            // the icon back here so that a killed loop does not leave it in mid-hop.
            var position = renderer.transform.position;
            var jumpTweenSequence = DOTween.Sequence().SetAutoKill(false)
                .Append(renderer.transform.DOMoveY(renderer.transform.position.y + .12f, multiplier))
                .Append(renderer.transform.DOMoveY(renderer.transform.position.y, multiplier))
                .Append(renderer.transform.DOMoveY(renderer.transform.position.y + .12f, multiplier))
                .Append(renderer.transform.DOMoveY(renderer.transform.position.y, multiplier))
                .AppendInterval(delay).SetLoops(-1)
                .OnKill(() => { renderer.transform.position = position; })
                .OnComplete(() => { renderer.transform.position = position; });
            _currentJumpingSequences.Add(renderer, jumpTweenSequence);
        }

        private void StopJumping(SpriteRenderer renderer)
        {
            if (_currentJumpingSequences.ContainsKey(renderer))
            {
                _currentJumpingSequences[renderer].Kill();
                _currentJumpingSequences.Remove(renderer);
            }
        }

        /// <summary>
        /// Plays a one-shot pop and then calls Jumping with the same delay and multiplier. The pop
        /// scales the icon to 1.5× over 0.5 s and back over 0.5 s. Meanwhile it rises 0.2 units
        /// starting at 0 s and falls back starting at 0.4 s, overlapping the last 0.1 s of the
        /// rise. A random pause of 0 to 0.25 s follows so that several icons fall out of step.
        /// </summary>
        private void StartJumping(SpriteRenderer renderer, float delay, float multiplier = .5f)
        {
            // A pop that is still playing for this renderer makes the call return; an entry that
            // is no longer playing is killed and replaced.
            if (_currentStartJumpingSequences.ContainsKey(renderer))
            {
                if (_currentStartJumpingSequences[renderer].IsPlaying())
                {
                    return;
                }
                else
                {
                    _currentStartJumpingSequences[renderer].Kill();
                    _currentStartJumpingSequences.Remove(renderer);
                }
            }

           // The scale is captured so that OnKill can restore it if the pop is cut off mid-grow.
           var scale = renderer.transform.localScale;

           var random = Random.Range(0f, .25f);
            
            // Kills tweens that have this transform as their target before the new scale and move
            // tweens begin.
            DOTween.Kill(renderer.transform);
            _currentStartJumpingSequences.Add(renderer, DOTween.Sequence()
                .Append(renderer.transform.DOScale(renderer.transform.localScale * 1.5f, .5f))
                .Append(renderer.transform.DOScale(renderer.transform.localScale, .5f))
                .Insert(.0f,
                    renderer.transform.DOMoveY(renderer.transform.position.y + .2f, .5f))
                .Insert(.4f,
                    renderer.transform.DOMoveY(renderer.transform.position.y, .5f))
                .AppendInterval(random)
                .OnComplete(() =>
                {
                    Jumping(renderer, delay, multiplier);
                })
                .OnKill(
                    () =>
                    {
                        renderer.transform.localScale = scale;

                    }));
        }

        private void OnResourcesAviabilityChanged(ResourcesAviabilityChangedSignal signal)
        {
            _isAvailable = signal.Flag;

            UpdateAvailability();
        }

        private void OnPathChanged(PathAviabilityChangedSignal signal)
        {
            _isPathAvailable = signal.Flag;
            UpdateAvailability();
        }

        /// <summary>
        /// Any resource change may have added or used up a toolbox, so it is rechecked.
        /// </summary>
        private void OnResourceChanged(ResourceChangedSignal signal)
        {
            CheckToolbox();

        }

        /// <summary>
        /// Acts only when at least one ToolBox is held. At the Medium stage, with no task and not
        /// frozen, it forces the possible-update icon whatever _isAvailable says. At the Last stage
        /// it hides everything.
        /// </summary>
        private void CheckToolbox()
        {
            if (!_resourceManager.HasResource(EResourceType.ToolBox, 1))
            {
                return;
            }
            if (_state == EState.Medium && !_isTask && _isUnfrozen)
            {
                VisibleUpdateIcon(true);
            }
            // Когда намек на обновление а появился тулбокс
            if (_state == EState.Last)
            {
                HideAll();
            }
        }

        /// <summary>
        /// Re-derives the stage from the controller and recomputes the icons. OnFrozenStateCanged
        /// also calls it after an unfreeze.
        /// </summary>
        private void OnStateChanged()
        {
            if (_stateController.IsLastState())
            {
                _state = EState.Last;
            }
            else if (_stateController.IsSpotState())
            {
                _state = EState.Spot;
            }
            else
            {
                _state = EState.Medium;
            }

            UpdateAvailability();
        }

        /// <summary>
        /// Picks the icons from the stage and the flags. Spot hides the update icons and shows a
        /// build icon only when the path is available, the hammer is not applying and the building
        /// is not frozen, replaying its pop each time. Medium hides the build icons and shows an
        /// update icon under the same hammer and frozen conditions. Last hides all.
        /// </summary>
        private void UpdateAvailability()
        {
            if (_isTask)
            {
                return;
            }

            switch (_state)
            {
                case EState.Spot:
                    UnvisibleUpdateIcon();
                    if (_isPathAvailable && !_isHammerBonusApplying && _isUnfrozen)
                    {
                        VisibleBuildIcon(_isAvailable, true);
                    }
                    else
                    {
                        UnvisibleBuildIcon();
                    }

                    break;
                case EState.Medium:
                    UnvisibleBuildIcon();
                    if (!_isHammerBonusApplying && _isUnfrozen)
                    {
                        VisibleUpdateIcon(_isAvailable);
                    }
                    else
                    {
                        UnvisibleUpdateIcon();
                    }

                    break;
                case EState.Last:
                    HideAll();
                    break;
            }
        }

        /// <summary>
        /// Reacts only to MultifunctionalHammer. The bonus applies at once only if the path is
        /// available; otherwise only _isHammerBonusStarted is set, and OnUpdateBonus applies it
        /// later.
        /// </summary>
        private void OnStartBonus(StartBonusSignal signal)
        {
            if (signal.BonusType == BonusType.MultifunctionalHammer)
            {
                _isHammerBonusStarted = true;
                if (_isPathAvailable)
                {
                    _isHammerBonusApplying = true;
                    UnvisibleBuildIcon();
                }
            }
        }

        /// <summary>
        /// Cancel and stop have the same effect: both hammer flags are cleared and the icons are
        /// recomputed.
        /// </summary>
        private void OnCancelBonus(CancelBonusSignal signal)
        {
            if (signal.BonusType == BonusType.MultifunctionalHammer)
            {
                _isHammerBonusStarted = false;
                _isHammerBonusApplying = false;
                UpdateAvailability();
            }
        }

        private void OnStopBonus(StopBonusSignal signal)
        {
            if (signal.BonusType == BonusType.MultifunctionalHammer)
            {
                _isHammerBonusStarted = false;
                _isHammerBonusApplying = false;
                UpdateAvailability();
            }
        }

        /// <summary>
        /// Applies a hammer bonus that has started but was not yet applying, once the path is
        /// available.
        /// </summary>
        private void OnUpdateBonus(UpdateBonusSignal signal)
        {
            if (signal.BonusType == BonusType.MultifunctionalHammer && _isHammerBonusStarted &&
                !_isHammerBonusApplying && _isPathAvailable)
            {
                _isHammerBonusApplying = true;
                UnvisibleBuildIcon();
            }
        }

        /// <summary>
        /// The target is compared by reference, so only a task aimed at this building's own
        /// ITaskTarget hides the icons.
        /// </summary>
        private void OnTaskCreated(TaskCreatedSignal signal)
        {
            if (signal.Task.GetTarget() == _iTaskTarget)
            {
                _isTask = true;
                HideAll();
            }
        }

        /// <summary>
        /// Clears the task flag only for this building's own task. It recomputes and runs
        /// CheckToolbox on every task removal, and the toolbox check runs last, so it can override
        /// the Medium result.
        /// </summary>
        private void OnTaskRemoved(TaskRemovedSignal task)
        {
            if (task.Task.GetTarget() == _iTaskTarget)
            {
                _isTask = false;
                UpdateAvailability();
            }

            UpdateAvailability();

            CheckToolbox();
        }

        private void HideAll()
        {
            UnvisibleBuildIcon();
            UnvisibleUpdateIcon();
        }

        /// <summary>
        /// Starts true so that icons can appear before any freeze signal arrives.
        /// </summary>
        private bool _isUnfrozen = true;
        private void OnFrozenStateCanged(FrozenStateChangedSignal signal)
        {
            // The signal is ignored unless the state controller is also an IPathController whose
            // CheckWayPoint accepts the signal's point; "== true" also covers the null that comes
            // from the "?." operator.
            if ((_stateController as IPathController)?.CheckWayPoint(signal.Point) == true)
            {
                // A true flag means frozen and hides every icon; a false flag unfreezes and
                // re-derives everything through OnStateChanged.
                if (signal.Flag)
                {
                    _isUnfrozen = false;
                    UnvisibleUpdateIcon();
                    UnvisibleBuildIcon();
                }
                else
                {
                    _isUnfrozen = true;
                    OnStateChanged();
                }
            }
        }

        private void UnvisibleUpdateIcon()
        {
            _possibleUpdate.gameObject.SetActive(false);
            _unpossibleUpdate.gameObject.SetActive(false);
        }

        /// <summary>
        /// Exactly one of the two update icons becomes active, and only the possible one flashes.
        /// </summary>
        private void VisibleUpdateIcon(bool flag)
        {
            _possibleUpdate.gameObject.SetActive(flag);
            _unpossibleUpdate.gameObject.SetActive(!flag);
            if (flag)
            {
                PunchFlash(_possibleUpdate);
            }
        }

        private void UnvisibleBuildIcon()
        {
            _possibleBuild.gameObject.SetActive(false);
            _unpossibleBuild.gameObject.SetActive(false);
        }

        /// <summary>
        /// Exactly one build icon becomes active. With isEffect set, its bob loop is stopped and
        /// its pop restarted, so each call replays the pop.
        /// </summary>
        private void VisibleBuildIcon(bool flag, bool isEffect)
        {

            _possibleBuild.gameObject.SetActive(flag);
            _unpossibleBuild.gameObject.SetActive(!flag);
            if (isEffect)
            {
                StopJumping(flag ? _possibleBuild : _unpossibleBuild);
                StartJumping(flag ? _possibleBuild : _unpossibleBuild, 0f);
            }
        }

        /// <summary>
        /// Killing the tracked sequences fires their OnKill callbacks, which restore the captured
        /// position and scale.
        /// </summary>
        private void OnDestroy()
        {
            _signalBus.Unsubscribe<StateChangedSignal>(OnStateChanged);
            _signalBus.Unsubscribe<PathAviabilityChangedSignal>(OnPathChanged);
            _signalBus.Unsubscribe<ResourcesAviabilityChangedSignal>(OnResourcesAviabilityChanged);

            _signalBus.Unsubscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus.Unsubscribe<TaskRemovedSignal>(OnTaskRemoved);
            
            _signalBus.Unsubscribe<FrozenStateChangedSignal>(OnFrozenStateCanged);

            _signalBus.Unsubscribe<ResourceChangedSignal>(OnResourceChanged);

            _signalBus.Unsubscribe<StartBonusSignal>(OnStartBonus);
            _signalBus.Unsubscribe<CancelBonusSignal>(OnCancelBonus);
            _signalBus.Unsubscribe<StopBonusSignal>(OnStopBonus);
            _signalBus.Unsubscribe<UpdateBonusSignal>(OnUpdateBonus);

            foreach (var pair in _currentJumpingSequences)
            {
                pair.Value.Kill();
            }

            _currentJumpingSequences.Clear();

            foreach (var pair in _currentStartJumpingSequences)
            {
                pair.Value.Kill();
            }

            _currentStartJumpingSequences.Clear();
        }
    }
}
