/*
 * Acts as the single entry point for one worker: managers, AI tasks and hint UI call its methods,
 * and it forwards them to the injected model, controller, view, movement controller and audio
 * manager. Building registration sets the model's state to Waiting, entering sets InBuilding and
 * hides the worker, and exiting notifies the building and sets Free again. BuildingRegister must
 * run before WorkerExit, because WorkerExit calls into the stored building. Move audio keeps at
 * most one looping handle in a field, so each Play is paired with a Stop.
 */
using System;
using Game.Entities.Enums;
using Game.Entities.Worker.Handlers;
using Game.Entities.Worker.Interfaces;
using Game.Systems.AISystem.Interfaces;
using Game.UI.Hint;
using Game.UI.Hint.Interfaces;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.AudioManager;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Entities.Interactable.Components;
using Game.Entities.Settings;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker
{
    
    /// <summary>
    /// Implements both the manager-facing IWorker and the AI-facing IAIFacade, so the same object
    /// can be handed to the worker manager and to AI tasks.
    /// </summary>
    public class WorkerFacade : MonoBehaviour, Game.Managers.WorkerManager.IWorker, IDisposable, IAIFacade, IHintProvider, IBounds
    {
        [Inject] private readonly AudioManager _audioManager;

        [Inject] private readonly WorkerAudioSettings _audioSettings;
        /// <summary>
        /// Optional, so it can be null; every use below checks for null first.
        /// </summary>
        [InjectOptional] protected readonly Collider2D _collider2D;

        [Inject] private readonly WorkerPlayingHandler _workerPlayingHandler;
        /// <summary>
        /// Handle of the looping move sound, or null when StopMoveAudio has cleared it.
        /// </summary>
        private PlayableAudio _currentPlayableAudio;
        [Inject] public WorkerModel WorkerModel { get; set; }
        [Inject] public IWorkerView WorkerView { get; set; }
        [Inject] public IWorkerController WorkerController { get; set; }
        [Inject] public WorkerMovementController WorkerMovementController { get; set; }
        [Inject] public IAIAnimationController WorkerAnimationController { get; set; }
        /// <summary>
        /// Set only by BuildingRegister and null until then.
        /// </summary>
        public IWorkerProviderBuilding WorkerProviderBuilding { get; private set; }
        public IconStack WorkerIconStack;
        /// <summary>
        /// Can differ from WorkerModel's type, since BuildingRegister changes only this field.
        /// </summary>
        public EWorkerType WorkerType;

        //IAIFacade
        public IAIMovementController GetMovementController()
        {
            return WorkerMovementController;
        }

        //IAIFacade
        public IAIViewController GetViewController()
        {
            // The `as` cast returns null when the view does not implement IAIViewController.
            return WorkerView as IAIViewController;
        }

        //IAIFacade
        public IAIAnimationController GetAnimationController()
        {
            return WorkerAnimationController;
        }
        
        public Bounds GetBounds()
        {
            if (_collider2D != null) return _collider2D.bounds;
            // With no collider, a unit box is centred on the pivot; a worker at (3,2,0) gets
            // bounds from (2.5,1.5,-0.5) to (3.5,2.5,0.5).
            return new Bounds(transform.position, Vector3.one);
        }

        public void Dispose()
        {
            // Destroys the whole GameObject, not only this component.
            Destroy(gameObject);
        }

        public bool IsShowingHint()
        {
            // Always reports true, so this worker never opts out of showing a hint.
            return true;
        }

        public void OnHintShown(UIHint hint)
        {
            // Every hint shown for this worker is switched to the ErrorNoPath type.
            hint.SetType(UIHint.UIHintType.ErrorNoPath);
        }

        public Vector3 GetHintPosition(EHintPositionType type)
        {
            // Ignores the position type; the hint sits 1.8 units above the pivot, so (3,2,0) gives
            // (3,3.8,0).
            return transform.position + 1.8f * Vector3.up;
        }

        public EWorkerType GetWorkerType()
        {
            return WorkerType;
        }

        public EWorkerState GetWorkerState()
        {
            return WorkerModel.GetWorkerState();
        }

        public void SetWorkerType(EWorkerType workerType)
        {
            WorkerType = workerType;
        }

        public void RunTask(Task task)
        {
            WorkerController.RunTask(task);
        }

        public void StartExitSequence(GameObject exitTarget)
        {
            WorkerController.StartExitSequence(exitTarget);
        }

        public void Scary()
        {
            WorkerController.Scary();
        }

        public float GetInteractMultiplier()
        {
            return WorkerController.GetTotalMultiplier();
        }

        public void CancelTask()
        {
            WorkerController.CancelTask(true);
            // After the cancel, the worker is sent home at once with a zero delay.
            WorkerController.GoHomeTask(0f);
        }

        public void GoToSpawnPoint(Vector3 point)
        {
            WorkerController.GoToSpawnPoint(point);
        }

        public Task GetCurrentTask()
        {
            return WorkerModel.GetCurrentTask();
        }

        public float GetLastTimeCurrentTask()
        {
            return WorkerController.GetLastTimeCurrentTask();
        }

        public float GetSpeed()
        {
            return WorkerMovementController.GetSpeed();
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public IconStack GetIconStack()
        {
            return WorkerIconStack;
        }

        public virtual void BuildingRegister(IWorkerProviderBuilding building)
        {
            WorkerProviderBuilding = building;
            WorkerModel.SetWorkerState(EWorkerState.Waiting);
            // On registration a MainHeroOdysseus worker becomes a plain MainHero; the model's type
            // is not changed.
            if (WorkerType == EWorkerType.MainHeroOdysseus) WorkerType = EWorkerType.MainHero;
        }

        public virtual void WorkerEnter()
        {
            WorkerModel.SetWorkerState(EWorkerState.InBuilding);
            // While inside, the worker is hidden and its collider is disabled, so it cannot be
            // clicked or hit.
            WorkerView.SetVisibility(false);
            if (_collider2D != null) _collider2D.enabled = false;
        }

        public virtual void WorkerExit()
        {
            // The building is told first; this dereferences WorkerProviderBuilding, so it needs an
            // earlier BuildingRegister.
            WorkerProviderBuilding.WorkerExit(this);
            WorkerModel.SetWorkerState(EWorkerState.Free);
            WorkerView.SetVisibility(true);
            if (_collider2D != null) _collider2D.enabled = true;
        }

        public bool IsWorkerInBuilding()
        {
            return WorkerModel.GetWorkerState() == EWorkerState.InBuilding;
        }

        public bool IsWorkerBlocked()
        {
            // Also true when a block is pending, not only when one is active.
            return _workerPlayingHandler.IsBlockedOrWillBlocked();
        }
        
        public float GetEpsilon()
        {
            return WorkerMovementController.GetEpsilon();
        }
        
        public Collider2D GetCollider()
        {
            return _collider2D;
        }
        
        public void SetSpeedMultiplier(float multiplier)
        {
            // The same multiplier goes to both movement and controller, so travel speed and
            // controller timing scale together.
            WorkerMovementController.SetSpeedMultiplier(multiplier);
            WorkerController.SetSpeedMultiplier(multiplier);
        }

        [Inject]
        public void Construct()
        {
        }

        public void PlayMoveAudio()
        {
            // The previous handle is stopped before a new loop starts, so repeated calls keep a
            // single loop playing.
            _audioManager.Stop(_currentPlayableAudio);
            _currentPlayableAudio = _audioManager.Play(_audioSettings.Moving,AudioManager.EPlayMode.Loop);
        }

        public void StopMoveAudio()
        {
            // The null check plus the reset below make a second Stop call do nothing.
            if (_currentPlayableAudio != null)
            {
                _audioManager.Stop(_currentPlayableAudio);
                _currentPlayableAudio = null;
            }
        }
        
        /// <summary>
        /// Zenject factory that builds a WorkerFacade from an EWorkerType argument.
        /// </summary>
        public class Factory : PlaceholderFactory<EWorkerType, WorkerFacade>
        {
        }
    }
}
