/*
 * Drives an interactable map object through an ordered array of injected states, with only one
 * state active at a time. Nearly every query and notification is passed to the current state
 * through an interface cast. When that state doesn't implement the interface, the method falls
 * back to the object's own position or a neutral default. Construct must run before Initialize: it
 * stores the states and services and sets the starting index, and Initialize then wires input,
 * activates the starting state and announces the object. NextState and SetState move the index,
 * toggle the state objects and fire StateChangedSignal, and stepping past the final state destroys
 * the object.
 */
using System.Linq;
using Game.Effects.Handlers;
using Game.Entities.Enums;
using Game.Entities.Interactable.Handlers;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Entities.Interactable.States;
using Game.Entities.Interactable.Installers;
using Game.Entities.Settings;
using Game.Helpers;
using Game.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.CancelManager;
using Game.Managers.GameManager;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.InputManager.Components;
using Game.Managers.InteractableManager.Signals;
using Game.Managers.PathFinding;
using Game.Managers.PathFinding.Interfaces;
using Game.Managers.TaskManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.VirtualSortingSystem;
using Game.UI.Hint;
using Game.UI.Hint.Interfaces;
using Game.UI.TaskMarker.Interfaces;
using UnityEngine;
using Zenject;
using Task = Game.Managers.TaskManager.Task;

namespace Game.Entities.Interactable
{
    /// <summary>
    /// SelectionBase makes a scene-view click on any child state select this root object, and
    /// RequireComponent makes Unity add the installer and a Zenject GameObjectContext to the same
    /// object.
    /// </summary>
    [SelectionBase]
    [RequireComponent(typeof(InteractableInstaller), typeof(GameObjectContext))]
    public class
        StateController :
            MapEntity,
            ITaskTarget,
            ITaskStateProvider,
            IInteractableTarget,
            IStateController,
            IPathController,
            IInitializable,
            IGoalTarget,
            IResourceProvider,
            IResourceConsumer,
            IPlayerNotifyController,
            IFXSettingsProvider,
            IResourceAttentionProvider,
            IBounds,
            IHintProvider,
            IBalanceSettingsProvider,
            IProgressBarSettingsProvider,
            ITaskMarkerPositionProvider,
            IRecoveryBonusProvider,
            IBonusEffectProvider,
            IUpdateStateIconProvider,
            IHammerBonusProvider,
            IPathBlockedProvider,
            IGoalAttentionSettingsProvider,
            IOutlineProvider,
            IBoosterProvider,
            IWinProvider,
            IGamepadTargetProvider
    {
        /// <summary>
        /// Indexed by _currentState, and every forwarding method below reads it, so the index has
        /// to point at a valid entry.
        /// </summary>
        public IState CurrentState
        {
            get
            {
                // In the editor outside play mode no injection has taken place, so the states are
                // read from the child components and StartState picks one of them.
                if (Application.isEditor == true && Application.isPlaying == false)
                {
                    return GetComponentsInChildren<IState>().ToList()[StartState];
                }

                return States[_currentState];
            }
        }
        
        public BalanceSettings GetBalanceSettings()
		{
            return (CurrentState as IBalanceSettingsProvider)?.GetBalanceSettings();
		}
        
        /// <summary>
        /// Set by StartLighting and cleared by StopLighting; the visual effect itself is handled by
        /// the states.
        /// </summary>
        public bool IsLight { get; private set; }
        /// <summary>
        /// Kept so that SetState and NextState can call StartLightRestorable again on a newly
        /// entered state, because the start call only reaches the current state.
        /// </summary>
        public bool IsLightRestorable { get; private set; }
        
        public void StartLightRestorable()
        {
            (CurrentState as IBonusEffectProvider)?.StartLightRestorable();
            IsLightRestorable = true;
        }

        /// <summary>
        /// Stops the effect on every state rather than only the current one, because earlier states
        /// may have been started while they were current.
        /// </summary>
        public void StopLightRestorable()
        {
            States.ForEach(x =>
            {
                (x as IBonusEffectProvider)?.StopLightRestorable();
            });
            IsLightRestorable = false;
        }

        public void StartLighting()
        {
            (CurrentState as IBonusEffectProvider)?.StartLighting();
            IsLight = true;
        }

        /// <summary>
        /// Defaults to true, so a state without ITaskStateProvider still asks for a path check.
        /// </summary>
        public virtual bool IsCheckPathToTarget()
        {
            return (CurrentState as ITaskStateProvider)?.IsCheckPathToTarget() ?? true;
        }

        public void StopLighting()
        {
            States.ForEach(x =>
            {
                (x as IBonusEffectProvider)?.StopLighting();
            });
            IsLight = false;
        }

        /// <summary>
        /// Broadcast to all states, so every state implementing IBoosterProvider receives it,
        /// including states not yet entered.
        /// </summary>
        public virtual void AppliedBooster(BoosterType boosterType, params object[] args)
        {
            States.ForEach(x =>
            {
                (x as IBoosterProvider)?.AppliedBooster(boosterType, args);
            });
        }

        /// <summary>
        /// Falls back to a one-unit cube centred on the object when the current state gives no
        /// bounds.
        /// </summary>
        public virtual Bounds GetBounds()
        {
            return (CurrentState as IBounds)?.GetBounds() ?? new Bounds(transform.position, Vector3.one);
        }

        public Vector3 GetFXPosition()
        {
            return (CurrentState as IFXSettingsProvider)?.GetFXPosition() ?? transform.position;
        }

        public Vector3 GetGoalAttentionPosition()
        {
            return (CurrentState as IGoalAttentionSettingsProvider)?.GetGoalAttentionPosition() ??
                   transform.position;
        }
        
        public ScaleSettings GetScaleSettings()
        {
            return (CurrentState as IGoalAttentionSettingsProvider)?.GetScaleSettings() ?? ScaleSettings.Normal;
        }

        /// <summary>
        /// Maps the current scale setting to a float: Normal gives 0.8, Big gives 1, Biggest gives
        /// 2, and any other value gives 0. T must be float, because the boxed float can only be
        /// unboxed to float; for example, GetScaleSettingsParam&lt;float&gt;() with Big returns 1f.
        /// </summary>
        public T GetScaleSettingsParam<T>()
        {
            object t = 0.0f;
            switch (GetScaleSettings())
            {
                case ScaleSettings.Normal:
                    t = 0.8f;
                    break;
                case ScaleSettings.Big:
                    t = 1f;
                    break;
                case ScaleSettings.Biggest:
                    t = 2f;
                    break;
            }
            return (T)t;
        }

        public float GetPauseEffect()
        {
            return (CurrentState as IFXSettingsProvider)?.GetPauseEffect() ?? 0;
        }

        public virtual bool IsCountGoals()
        {
            return true;
        }

        public string GetGoalTag()
        {
            return GoalTag;
        }

        /// <summary>
        /// Both must hold: the state's answer (true when it doesn't implement IHammerBonusProvider)
        /// and path availability.
        /// </summary>
        public virtual bool IsAvailableBonus()
        {
            return ((CurrentState as IHammerBonusProvider)?.IsAvailableBonus() ?? true) && IsPathAvailable();
        }
        
        /// <summary>
        /// Lets the state react first, then cancels any running task on this target. It then
        /// finishes the interaction with the multiplier truncated to int (1.5 becomes 1) and marks
        /// a synchronous task with no resources as Finished in the task manager.
        /// </summary>
        public virtual void ApplyHammerBonus(float multiplier)
        {
            (CurrentState as IHammerBonusProvider)?.ApplyHammerBonus(multiplier);
            _taskManager.TryCancelTask(this, true);
            OnInteractionFinished((int) multiplier);
            _taskManager.SetTaskStatus(new Task(this, new ResourceStack[] { }, 0, false, ETaskType.Sync),
                ETaskStatus.Finished);
        }
        
        public void SetApplyingBonus(bool flag)
        {
            (CurrentState as IHammerBonusProvider)?.SetApplyingBonus(flag);
        }
        
        public Vector3 GetHammerBonusIconPosition()
        {
            return (CurrentState as IHammerBonusProvider)?.GetHammerBonusIconPosition() ?? transform.position;
        }

        public virtual bool IsShowingHint()
        {
            return (CurrentState as IHintProvider)?.IsShowingHint() ?? false;
        }
        
        public virtual void OnHintShown(UIHint hint)
        {
            (CurrentState as IHintProvider)?.OnHintShown(hint);
        }

        /// <summary>
        /// Unlike the neighbouring methods this casts directly, so the current state must derive
        /// from BaseState or the cast throws.
        /// </summary>
        public Vector3 GetRecArrowPosition(EHintPositionType type)
        {
            return ((BaseState) CurrentState).GetRecArrowPosition(type);
        }
        
        public Vector3 GetHintPosition(EHintPositionType type)
        {
            return (CurrentState as IHintProvider)?.GetHintPosition(type) ?? transform.position;
        }
        
        /// <summary>
        /// Looks up the waypoint registered for this GameObject first and falls back to the one at
        /// its position.
        /// </summary>
        protected virtual void FindWayPoint()
        {
            _wayPoint = _pathGraph.GetWayPoint(gameObject);
            if (_wayPoint == null)
            {
                _wayPoint = _pathGraph.GetWayPoint(transform.position);
            }
        }
        
        /// <summary>
        /// Each state object is deactivated and initialised, and then only the current one is
        /// activated and entered. InteractableCreatedSignal is fired before StateChangedSignal.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            _fsm = GetComponent<PlayMakerFSM>();
            foreach (var state in States)
            {
                // Input that hits a state's object is redirected to this root object through the
                // proxy's Target.
                var inputProxy = state.GetGameObject().AddComponent<InputProxy>();
                inputProxy.Target = gameObject;
                state.GetGameObject().SetActive(false);
                state.Init();
            }
            
            CurrentState.GetGameObject().SetActive(true);
            CurrentState.Enter();
            _signalBus.Fire(new InteractableCreatedSignal() {InteractableTarget = this});
            _signalBus.Fire(new StateChangedSignal());
        }

        /// <summary>
        /// Re-runs Init on every state after alignment; the active state is not exited or
        /// re-entered.
        /// </summary>
        public override void OnAligned()
        {
            foreach (var state in States)
            {
                state.Init();
            }
        }

        /// <summary>
        /// The FSM event goes out before the state is notified.
        /// </summary>
        public virtual void OnInteractionStarted()
        {
            SendFsmEvent("ON_INTERACTION_STARTED");
            (CurrentState as IInteractableTarget)?.OnInteractionStarted();
        }

        public virtual void OnInteractionProcessed(string e)
        {
            (CurrentState as IInteractableTarget)?.OnInteractionProcessed(e);
        }
        
        /// <summary>
        /// The FSM event is sent first, then the state is notified, then the signal is fired. The
        /// null check on _signalBus covers a call made before injection.
        /// </summary>
        public virtual void OnInteractionFinished(int multiplier = 1)
        {
            SendFsmEvent("ON_INTERACTION_FINISHED");
            (CurrentState as IInteractableTarget)?.OnInteractionFinished(multiplier);
            _signalBus?.Fire(new InteractionFinishedSignal());
        }
        
        public virtual DropResources GetDropResources()
        {
            return (CurrentState as IResourceProvider)?.GetDropResources();
        }

        /// <summary>
        /// A state that doesn't implement IInteractableTarget counts as not interactable, which
        /// also makes IsLastState true.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return ((CurrentState as IInteractableTarget)?.IsInteractable()) ?? false;
        }

        /// <summary>
        /// Availability, path availability and light availability are all decided by the injected
        /// handler, not by the states.
        /// </summary>
        public virtual bool IsAvailable()
        {
            return _aviabilityHandler.IsAvailable();
        }

        /// <summary>
        /// Virtual hooks for subclasses; by default the deadlock checks get the same answers as
        /// other callers.
        /// </summary>
        public virtual bool IsAvailableForDeadlockManager()
        {
            return IsAvailable();
        }

        public virtual bool IsInteractableOrWorking()
        {
            return ((CurrentState as IInteractableTarget)?.IsInteractableOrWorking()) ?? false;
        }

        public virtual bool IsInteractableOrWorkingForDeadlockManager()
        {
            return IsInteractableOrWorking();
        }

        public virtual bool IsProvideCustomPipeline()
        {
            return ((CurrentState as IInteractableTarget)?.IsProvideCustomPipeline()) ?? false;
        }
        
        public virtual void ProvisionCustomPipeline(AIController aiController, Task task, IAIFacade aiFacade, float multiplier, bool isPrimaryMode)
        {
            (CurrentState as IInteractableTarget)?.ProvisionCustomPipeline(aiController, task, aiFacade, multiplier, isPrimaryMode);
        }

        public virtual void OnInteractionCancelled()
        {
            (CurrentState as IInteractableTarget)?.OnInteractionCancelled();
        }


        public OutlineSettings GetOutlineSettings()
		{
            return (CurrentState as IOutlineProvider)?.GetOutlineSettings();
		}

        public Vector3 GetOutlinePosition()
        {
            return (CurrentState as IOutlineProvider)?.GetOutlinePosition() ?? transform.position;
        }

        public virtual bool IsShowingOutline()
        {
            return (CurrentState as IOutlineProvider)?.IsShowingOutline() ?? false;
        }

        public virtual bool IsCheckPath()
        {
            return (CurrentState as IOutlineProvider)?.IsCheckPath() ?? false;
        }

        public virtual bool IsPathWillUnblocked()
        {
            return false;
        }

        public virtual bool IsPathWillBeUnlockedDuringGameplay()
        {
            return false;
        }

        /// <summary>
        /// Attaching and detaching do nothing when no waypoint was found in Construct.
        /// </summary>
        public void AttachToPath()
        {
            if (_wayPoint != null)
            {
                _pathGraph.ToggleGameObjectAttachment(_wayPoint, gameObject, true);
            }
        }

        public void DetachFromPath()
        {
            if (_wayPoint != null)
            {
                _pathGraph.ToggleGameObjectAttachment(_wayPoint, gameObject, false);
            }
        }
        
        public virtual bool CheckWayPoint(WayPoint point)
        {
            return point == _wayPoint;
        }

        /// <summary>
        /// Always a one-element array, which holds null when no waypoint was found.
        /// </summary>
        public virtual WayPoint[] GetWayPoints()
        {
            return new[] {_wayPoint};
        }

       
        /// <summary>
        /// Cleared by SafeDestroy.
        /// </summary>
        protected bool _isAlive = true;
        public HighlightSettings GetHighlightSettings()
		{
            return (CurrentState as IPlayerNotifyController)?.GetHighlightSettings();
		}

        public void NotifyStartTask()
        {
            (CurrentState as IPlayerNotifyController)?.NotifyStartTask();
        }
        
        public void NotifyPathBlocked()
        {
            (CurrentState as IPlayerNotifyController)?.NotifyPathBlocked();
        }

        public void NotifyCanProvideResources(bool softMode)
        {
            (CurrentState as IPlayerNotifyController)?.NotifyCanProvideResources(softMode);
        }

        public void NotifyHighlightGoal()
        {
            (CurrentState as IPlayerNotifyController)?.NotifyHighlightGoal();
        }

        /// <summary>
        /// TASK_FAILED is sent for every reason, and TASK_FAILED_BY_RESOURCES follows it only for
        /// NotEnoughResources.
        /// </summary>
        public void NotifyFailedTask(ETaskFailedReason taskFailedReason)
        {
            (CurrentState as IPlayerNotifyController)?.NotifyFailedTask(taskFailedReason);
            SendFsmEvent("TASK_FAILED");
            if (taskFailedReason == ETaskFailedReason.NotEnoughResources)
            {
                SendFsmEvent("TASK_FAILED_BY_RESOURCES");
            }
        }
        public Vector3 GetProgressBarPosition()
        {
            return (CurrentState as IProgressBarSettingsProvider)?.GetProgressBarPosition() ?? transform.position;
        }
        public Vector3 GetRoundProgressBarPosition()
        {
            return (CurrentState as IProgressBarSettingsProvider)?.GetRoundProgressBarPosition() ?? transform.position;
        }

        public void SetSpeedMultiplier(float multiplier)
        {
            foreach (var state in States)
            {
                (state as IRecoveryBonusProvider)?.SetSpeedMultiplier(multiplier);
            }
            
        }

        /// <summary>
        /// Every recovery-capable state is asked, but the returned flag comes from the last such
        /// state in the array; with none it stays false.
        /// </summary>
        public bool TrySetSpeedMultiplier(float multiplier)
        {
            bool result = false;
            foreach (var state in States)
            {
                if (state is IRecoveryBonusProvider)
                {
                    result = (state as IRecoveryBonusProvider).TrySetSpeedMultiplier(multiplier);
                }
            }

            return result;
        }

        /// <summary>
        /// Collects provided resources from all states in array order, not only the current one,
        /// and skips states that return null.
        /// </summary>
        public ResourceStack[] GetProvidedResourcesForAttention()
        {
            var resource = new ResourceStack[] { };
            foreach (var state in States)
            {
                var resources = (state as IResourceProvider)?.GetProvidedResources();
                if (resources != null)
                {
                    resource = resource.Concat(resources);
                }
            }

            return resource;
        }

        public ResourceStack[] GetConsumedResources()
        {
            return GetRequireResourceStack();
        }

        /// <summary>
        /// Appends the cost of every state's balance settings in order, treating a missing provider
        /// or missing settings as no cost.
        /// </summary>
        public virtual ResourceStack[] GetAllConsumedResources()
        {
            var resource = new ResourceStack[] { };
            foreach (var state in States)
            {
                resource = resource.Concat((state as IBalanceSettingsProvider)?.GetBalanceSettings()?.Cost ?? new ResourceStack[] { });
            }

            return resource;
        }
        
        /// <summary>
        /// Give of the current state's balance settings, or empty when the state is not a balance
        /// settings provider.
        /// </summary>
        public ResourceStack[] GetProvidedResources()
        {
            return (CurrentState as IBalanceSettingsProvider)?.GetBalanceSettings().Give ?? new ResourceStack[] { };
        }

        public ResourceStack[] GetProvidedResourcesWithAdditional()
        {
            return (CurrentState as IResourceProvider)?.GetProvidedResourcesWithAdditional() ?? new ResourceStack[] { };
        }

        public virtual ResourceStack[] GetProvidedResourcesForDeadlockManager()
        {
            return GetProvidedResources();
        }

        public virtual ResourceStack[] GetGiveResources()
        {
            return (CurrentState as IWinProvider)?.GetGiveResources() ?? new ResourceStack[] { };
        }

        public virtual void ToEndState()
        {
            (CurrentState as IWinProvider)?.ToEndState();
        }

        public IState[] GetStates()
        {
            return States;
        }

        /// <summary>
        /// True only at index 0.
        /// </summary>
        public bool IsSpotState()
        {
            return CurrentState == States[0];
        }
        
        /// <summary>
        /// Also true whenever the current state is not interactable, not only at the final index.
        /// </summary>
        public virtual bool IsLastState()
        {
            return !IsInteractable() || CurrentState == States.Last();
        }

        /// <summary>
        /// True at the second-to-last index, or always when there is a single state; with three
        /// states it is true only at index 1.
        /// </summary>
        public virtual bool IsPreLastState()
        {
            return (States.Length >= 2 && _currentState == States.Length - 2) || States.Length == 1;
        }

        public IState GetCurrentState()
        {
            return CurrentState;
        }
        protected SignalBus _signalBus;
        public Vector3 GetTaskMarkerPosition()
        {
            return (CurrentState as ITaskMarkerPositionProvider)?.GetTaskMarkerPosition() ?? transform.position;
        }

        public Vector3 GetCancelButtonPosition()
        {
            return (CurrentState as ITaskMarkerPositionProvider)?.GetCancelButtonPosition() ?? transform.position;
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public EWorkerType GetWorkerType()
        {
            return (CurrentState as IBalanceSettingsProvider)?.GetBalanceSettings()?.WorkerType ?? EWorkerType.Worker;
        }

        public EHandleType GetHandleType()
        {
            return (CurrentState as IBalanceSettingsProvider)?.GetBalanceSettings()?.HandleType ?? EHandleType.Tap;
        }

        public virtual ECancelCommandType GetCancelType()
        {
            return (CurrentState as ITaskStateProvider)?.GetCancelType() ?? ECancelCommandType.Task;
        }

        public int GetWorkerCount()
        {
            // Zero when the current state is not a balance settings provider.
            return (CurrentState as IBalanceSettingsProvider)?.GetBalanceSettings().WorkerCount ?? 0;
        }

        public bool IsAllWorkersAtOnce()
        {
            return (CurrentState as ITaskStateProvider)?.IsAllWorkersAtOnce() ?? true;
        }

        /// <summary>
        /// Cost of the current state's balance settings; GetConsumedResources returns the same
        /// value.
        /// </summary>
        public ResourceStack[] GetRequireResourceStack()
        {
            return (CurrentState as IBalanceSettingsProvider)?.GetBalanceSettings()?.Cost ?? new ResourceStack[] { };
        }
        /// <summary>
        /// Serialized starting index, copied into _currentState by Construct and used by
        /// CurrentState in edit mode.
        /// </summary>
        public int StartState;

        public bool IsPathAvailable()
        {
            return _aviabilityHandler.IsPathAvailable();        
        }

        protected TaskManager _taskManager;
        private PlayMakerFSM _fsm;
        protected AviabilityHandler _aviabilityHandler;
        protected WayPoint _wayPoint;
        protected GamePauseManager _gamePauseManager;
        protected IPathGraph _pathGraph;
        /// <summary>
        /// Ordered states injected in Construct; this order is the progression that NextState walks
        /// through.
        /// </summary>
        protected IState[] States;
        /// <summary>
        /// Index of the active state, set by Construct, SetState and NextState.
        /// </summary>
        protected int _currentState;
        private GameManager _gameManager;

        /// <summary>
        /// Stores the injected services and states. StartState must already hold its value when
        /// this runs, because the starting index is copied from it here.
        /// </summary>
        [Inject]
        protected virtual void Construct(
            IState[] states,
            IPathGraph pathGraph,
            GamePauseManager gamePauseManager,
            AviabilityHandler aviabilityHandler,
            SignalBus signalBus,
            TaskManager taskManager,
            GameManager gameManager)
        {
            _aviabilityHandler = aviabilityHandler;
            _pathGraph = pathGraph;
            _signalBus = signalBus;
            _taskManager = taskManager;
            _gameManager = gameManager;
            _wayPoint = _pathGraph.GetWayPoint(gameObject);
            FindWayPoint();
            States = states;
            _currentState = StartState;
            _gamePauseManager = gamePauseManager;
        }

        /// <summary>
        /// Returns the state before the given one, or null for the first state or for one not in
        /// the array (IndexOf gives -1).
        /// </summary>
        public IState GetPreviousState(IState relative)
        {
            var index = System.Array.IndexOf(States, relative);
            if (index > 0)
            {
                return States[index - 1];
            }

            return null;
        }

        public int GetCurrentStateIndex()
        {
            return _currentState;
        }

        public int GetStatesCount()
        {
            return States.Length;
        }

        public bool IsLightAvailable()
        {
            return _aviabilityHandler.IsLightAvailable();
        }

        /// <summary>
        /// Ignores a request for the current index and anything outside 0 to Length-1. The old
        /// state is exited and hidden before the index changes, and the new one is shown and
        /// entered after, so each state's Exit and Enter run while it is current.
        /// </summary>
        public void SetState(int stateIndex)
        {
            if (_currentState == stateIndex || stateIndex < 0 || stateIndex >= States.Length)
            {
                return;
            }

            CurrentState.Exit();
            CurrentState.GetGameObject().SetActive(false);
            _currentState = stateIndex;
            CurrentState.GetGameObject().SetActive(true);
            CurrentState.Enter();
            // StartLightRestorable only reaches the current state, so the effect is applied again
            // to the newly entered one.
            if (IsLightRestorable)
            {
                StartLightRestorable();
            }
            _signalBus.Fire(new StateChangedSignal());
        }

        /// <summary>
        /// Moves one step forward; from the final index it destroys the object instead. With three
        /// states, a call at index 1 enters index 2, which is the last, so
        /// ON_RESOURCE_TASK_FINISHED is sent.
        /// </summary>
        public virtual void NextState()
        {
            CurrentState.Exit();
            CurrentState.GetGameObject().SetActive(false);
            if (_currentState < States.Length - 1)
            {
                _currentState++;
                CurrentState.GetGameObject().SetActive(true);
                CurrentState.Enter();
                if (IsLightRestorable)
                {
                    StartLightRestorable();
                }
                _signalBus.Fire(new StateChangedSignal());
            }
            else
            {
                SafeDestroy();
            }

            // Checked after the move, so the event is sent when the step lands on the last state
            // or when the new state is not interactable.
            if (IsLastState())
            {
                SendFsmEvent("ON_RESOURCE_TASK_FINISHED");
            }
        }

        /// <summary>
        /// Does nothing when the object has no PlayMakerFSM, since _fsm is then null.
        /// </summary>
        protected void SendFsmEvent(string sendEvent)
        {
            _fsm?.SendEvent(sendEvent);
        }

        /// <summary>
        /// The current state ticks only during gameplay and while not paused. With no pause
        /// manager, the nullable comparison is false, so the state doesn't tick.
        /// </summary>
        protected override void Tick()
        {
            base.Tick();
            if (_gameManager.GetCurrentState() == GameState.Gameplay)
            {
                if (_gamePauseManager?.IsPaused() == false)
                {
                    CurrentState.Tick();
                }
            }
        }
        
        /// <summary>
        /// Flags the object as dead, sends the FSM event, detaches it from the path graph, fires
        /// the destroyed signal, and only then destroys the GameObject.
        /// </summary>
        public void SafeDestroy()
        {
            _isAlive = false;
            SendFsmEvent("ON_RESOURCE_TASK_FINISHED");
            DetachFromPath();
            _signalBus.Fire(new InteractableDestroyedSignal() {InteractableTarget = this});
            Destroy(gameObject);
        }
        
        public Vector3 GetGamepadTargetPosition(EGamepadTargetPositionType type)
        {
           return (CurrentState as IGamepadTargetProvider)?.GetGamepadTargetPosition(type) ?? transform.position;
        }
    }
}
