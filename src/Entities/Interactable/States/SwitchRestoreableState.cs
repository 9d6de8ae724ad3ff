/*
 * A restoreable interactable whose output the player picks by type before each run, with an option
 * to finish at once through the hammer bonus. A tap in Ready fires ResourcesSelectingSignal and
 * waits for a command. OnClick stores the chosen type, moves to Waiting and either finishes
 * immediately with the bonus multiplier or hands the StateController to the TaskManager, falling
 * back to Ready when the push fails. Removed tasks, cancels and hammer bonus signals return the
 * state to Ready, and GetDropResources keeps only stacks of the chosen type. Start-pack boosters
 * add the additional resource stacks to drops and hints.
 */
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Helpers;
using Game.Interfaces;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.TimeManager;
using Game.Managers.TimeManager.Signals;
using Game.UI.Hint;
using Game.UI.Hint.Interfaces;
using Game.UI.SelectableResources.Signals;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States
{
    public class SwitchRestoreableState : RestoreableState, ITapable
    {
        private TaskManager _taskManager;
        private StateController _stateController;
        private EResourceType _currentType;
        /// <summary>
        /// Hammer multiplier used by the next OnClick; reset to 1 after use or on cancel.
        /// </summary>
        private int _multiplierBonus = 1;
        private bool _isApplyBonus = false;

        public override void Enter()
        {
            base.Enter();

            // Subscriptions last only between Enter and Exit, so these handlers react only while
            // this state is active.
            _signalBus.Subscribe<TaskRemovedSignal>(OnTaskRemoved);
            _signalBus.Subscribe<StartBonusSignal>(OnStartBonus);
            _signalBus.Subscribe<StopBonusSignal>(OnStopBonus);
            _signalBus.Subscribe<CancelBonusSignal>(OnCancelBonus);
        }

        public override void Exit()
        {
            base.Exit();

            _signalBus.Unsubscribe<TaskRemovedSignal>(OnTaskRemoved);
            _signalBus.Unsubscribe<StartBonusSignal>(OnStartBonus);
            _signalBus.Unsubscribe<StopBonusSignal>(OnStopBonus);
            _signalBus.Unsubscribe<CancelBonusSignal>(OnCancelBonus);
        }

        public void OnTaskRemoved(TaskRemovedSignal signal)
        {
            var stateController = signal.Task.GetTarget() as IStateController;
            // Only a task whose target currently sits in this state counts; a state still Waiting
            // returns to Ready so the player can tap again.
            if (stateController?.GetCurrentState() == this)
            {
                if (IsWaiting())
                {
                    _currentState = EState.Ready;
                }
            }
        }

        public void OnStartBonus(StartBonusSignal signal)
        {
            BonusChanged(signal.BonusType);
        }

        public void OnStopBonus(StopBonusSignal signal)
        {
            BonusChanged(signal.BonusType);
        }

        public void OnCancelBonus(CancelBonusSignal signal)
        {
            BonusChanged(signal.BonusType);
        }

        private void BonusChanged(BonusType type)
        {
            if (type == BonusType.MultifunctionalHammer)
            {
                // Any start, stop or cancel of the hammer bonus silently returns a state waiting
                // for a command to Ready, unless a hammer application is pending.
                if (IsWaitingCommand() && !_isApplyBonus)
                {
                    SetReady(true);
                }
            }
        }

        public void Tap()
        {
            if (IsReady())
            {
                _signalBus.Fire(new ResourcesSelectingSignal() { State = this });
                _currentState = EState.WaitingCommand;
            }
        }

        public void OnClick(EResourceType type)
        {
            if(IsWaitingCommand())
            {
                _currentType = type;
                _currentState = EState.Waiting;
                _signalBus.Fire(new ResourcesSelectedSignal() { State = this });

                // With a pending hammer bonus the run finishes straight away with the stored
                // multiplier, and no task is queued.
                if (_isApplyBonus)
                {
                    OnInteractionFinished(_multiplierBonus);
                    _isApplyBonus = false;
                    _multiplierBonus = 1;
                }
                else if (!_taskManager.TryPushTask(_stateController))
                {
                    _currentState = EState.Ready;
                }
            }
        }

        public void OnCancel()
        {
            _currentState = EState.Ready;
            _isApplyBonus = false;
            _multiplierBonus = 1;
            _signalBus.Fire(new ResourcesSelectedSignal() { State = this });
        }

        public override void SetReady(bool isSilently = false)
        {
            base.SetReady(isSilently);
            // Fires ResourcesSelectedSignal on every SetReady, which also closes an open
            // selection; the null check skips it when no bus is set.
            _signalBus?.Fire(new ResourcesSelectedSignal() { State = this });
        }

        public override void ApplyHammerBonus(float multiplier)
        {
            _isApplyBonus = true;
            // The cast truncates, so a multiplier of 2.7 is stored as 2. Tap then opens the
            // selection only if the state is Ready; otherwise the flag stays set until OnClick or
            // OnCancel.
            _multiplierBonus = (int)multiplier;
            Tap();
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            // Clears the interaction flag only while a run is in progress.
            if (IsWaiting())
            {
                _isInteractaion = false;
            }
        }

        public override DropResources GetDropResources()
        {
            var dropResources = base.GetDropResources();
            // Keeps only stacks of the type chosen in OnClick; with no matching stack the drop is
            // empty.
            dropResources.ResourceStacks = dropResources.ResourceStacks.Where(x => x.ResourceType == _currentType).ToArray();

            return dropResources;
        }

        protected override void DropResources(ResourceStack[] resources)
        {
            // The floating display works on copies of the stacks, which get the additional counts
            // added.
            var floatingResources = resources.Select(x => x.Copy()).ToArray();

            if (_isAdditionalResources)
            {
                floatingResources.ForEach(x =>
                {
                    // A dropped type with no matching additional stack keeps its count.
                    x.ResourceCount += _additionalResourceStacks.FirstOrDefault(y => y.ResourceType == x.ResourceType)?.ResourceCount ?? 0;
                });
            }

            // Real and additional amounts are dropped and pushed separately: 3 dropped of a type
            // plus an additional stack of 2 of that type pushes 3 and then 2, while the floating
            // display shows 5.
            _fxDropResourcesManager.DropResources(transform.position, resources, false);
            _resourceManager.Push(resources);

            if (_isAdditionalResources)
            {
                // First requires every additional stack type to appear in Give, or it throws; only
                // additional stacks of a type actually dropped are then pushed.
                _additionalResourceStacks.ForEach(x => x.EffectType = GetBalanceSettings().Give.First(y => y.ResourceType == x.ResourceType).EffectType);
                var additionalResources = _additionalResourceStacks.Where(x => resources.Any(y => y.ResourceType == x.ResourceType)).ToArray();

                _fxDropResourcesManager.DropResources(transform.position, additionalResources, true);
                _resourceManager.Push(additionalResources);
            }

            _fxFloatingResourcesManager.DropResources(transform.position, floatingResources, false);
        }

        public override void OnHintShown(UIHint hint)
        {
            if (GetBalanceSettings() != null)
            {
                if (GetBalanceSettings().Cost.Length != 0)
                {
                    hint
                        .SetType(UIHint.UIHintType.Require)
                        .SetPosition(GetHintPosition(EHintPositionType.Up))
                        .AddRow(new UIRowDefinitionNegative
                        {
                            Header = "",
                            Resources = GetBalanceSettings().Cost
                        })
                        .FitToScreen();
                }

                if(GetBalanceSettings().Give.Length != 0)
                {
                    hint
                        .SetType(UIHint.UIHintType.Give)
                        .SetPosition(GetHintPosition(EHintPositionType.Up));

                    // Give amounts are shown with any additional resources already added, matching
                    // the floating numbers after a drop.
                    var resources = GetBalanceSettings().Give.Select(x => x.Copy()).ToArray();

                    if (_isAdditionalResources)
                    {
                        resources.ForEach(x =>
                        {
                            x.ResourceCount += _additionalResourceStacks.FirstOrDefault(y => y.ResourceType == x.ResourceType)?.ResourceCount ?? 0;
                        });
                    }

                    hint.AddRow(new UIRowDefinitionSlash
                        {
                            Header = "",
                            Resources = resources
                    }).FitToScreen();
                }
            }
        }

        private bool IsWaitingCommand()
        {
            return _currentState == EState.WaitingCommand;
        }

        private bool IsWaiting()
        {
            return _currentState == EState.Waiting;
        }

        public override void AppliedBooster(Managers.BoosterManager.Interfaces.BoosterType boosterType, params object[] args)
        {
            base.AppliedBooster(boosterType, args);

            switch(boosterType)
            {
                case (Managers.BoosterManager.Interfaces.BoosterType.StartPack):
                    var settings = GetBalanceSettings();
                    if (settings != null)
                    {
                        if (settings.Give.Length != 0)
                        {
                            // Additional resources are switched on only for settings that give
                            // something and only when additional stacks exist.
                            _isAdditionalResources = _additionalResourceStacks.Length != 0;
                        }
                    }
                    break;
            }
        }

        [Inject]
        private void Construct(TaskManager taskManager, StateController stateController)
        {
            // The restore timeout starts full, taken from the first float parameter of the balance
            // settings.
            _maxTimeout = BalanceSettings.FloatParam0;
            _currentTimeout = _maxTimeout;

            _taskManager = taskManager;
            _stateController = stateController;
        }
    }
}
