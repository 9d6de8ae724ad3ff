/*
 * Plays the in-scene booster pass. When the start signal arrives, it starts a coroutine that waits
 * until the scene is ready and the loading window has closed. The coroutine then applies the
 * listed boosters in a fixed order, Acceleration, StartPack, UpgradeBuildings, each with its
 * effect. Finally it fires the stop signal that ends BoosterHandler's pass. Types missing from the
 * list are skipped, and an empty or null list goes straight to the stop signal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Effects.FXAdditionalWorker;
using Game.Effects.FXUpgradeBuilding;
using Game.Effects.FXWin;
using Game.Entities;
using Game.Entities.Interactable;
using Game.Entities.Worker;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BoosterManager.Signals;
using Game.Managers.BuildingManager;
using Game.Managers.InteractableManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.ResourceManager;
using Game.Managers.WorkerManager;
using Game.UI.InteractionBar;
using Game.UI.Windows;
using Game.UI.Windows.LoadingLevelWindow;
using UnityEngine;
using Zenject;

namespace Game.Managers.BoosterManager.Handlers
{
    public class BoosterSceneHandler: IDisposable
    {
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Passed unchanged to interactable targets, workers and the interaction bar; 1.5 by
            /// default.
            /// </summary>
            public float AccelerationMultiplier = 1.5f;
            /// <summary>
            /// Resource stacks handed to each booster provider when StartPack is applied.
            /// </summary>
            public ResourceStack[] StartPack;
        }
        
        private readonly Game.Managers.AsyncManager.AsyncManager _asyncManager;
        private readonly BuildingManager.BuildingManager _buildingManager;
        private readonly FXAdditionalWorkerManager _fxAdditionalWorkerManager;
        private readonly FXStartPack _fxStartPack;
        private readonly Game.Effects.FXUpgradeBuilding.FXUpgradeBuilding _fxUpgradeBuilding;
        private readonly LevelSettingsManager.LevelSettingsManager _levelSettingsManager;
        private readonly ResourceManager.ResourceManager _resourceManager;
        private readonly Settings _settings;
        private readonly SignalBus _signalBus;
        private readonly InteractableManager.InteractableManager _interactableManager;
        private readonly WorkerManager.WorkerManager _workerManager;
        private readonly InteractionBarManager _interactionBarManager;
        private readonly SceneManager.SceneManager _sceneManager;
        private readonly WindowManager _windowManager;
        /// <summary>
        /// Holds only the latest pass coroutine, which is the one Dispose stops.
        /// </summary>
        private Coroutine _coroutine;
        
        public BoosterSceneHandler(SignalBus signalBus, SceneManager.SceneManager sceneManager,
            WindowManager windowManager, AsyncManager.AsyncManager asyncManager, BuildingManager.BuildingManager buildingManager,
            ResourceManager.ResourceManager resourceManager, FXStartPack fxStartPack,
            FXAdditionalWorkerManager fxAdditionalWorkerManager,
            Game.Effects.FXUpgradeBuilding.FXUpgradeBuilding fxUpgradeBuilding,
            LevelSettingsManager.LevelSettingsManager levelSettingsManager, Settings settings, InteractableManager.InteractableManager interactableManager,
            WorkerManager.WorkerManager workerManager, InteractionBarManager interactionBarManager)
        {
            _asyncManager = asyncManager;
            _buildingManager = buildingManager;
            _fxAdditionalWorkerManager = fxAdditionalWorkerManager;
            _fxStartPack = fxStartPack;
            _fxUpgradeBuilding = fxUpgradeBuilding;
            _levelSettingsManager = levelSettingsManager;
            _resourceManager = resourceManager;
            _signalBus = signalBus;
            _settings = settings;
            _interactableManager = interactableManager;
            _workerManager = workerManager;
            _interactionBarManager = interactionBarManager;
            _windowManager = windowManager;
            _sceneManager = sceneManager;
            // The handler subscribes at construction, so it must exist before the start signal
            // fires.
            _signalBus?.Subscribe<BoostersStartAppliedSignal>(OnBoostersStartApplied);
        }

        private void OnBoostersStartApplied(BoostersStartAppliedSignal signal)
        {
            // Runs through AsyncManager because this plain class is not a MonoBehaviour and cannot
            // start coroutines itself.
            _coroutine = _asyncManager.StartCoroutine(ApplyingBoosters(signal.ListBoosterType));
        }
        
        /// <summary>
        /// The collection is the signal's list reference; BoosterHandler passes its own live list,
        /// so each Contains check sees the entries present when that check runs, after the wait.
        /// </summary>
        private IEnumerator ApplyingBoosters(ICollection<BoosterType> boosterList)
        {
            // WaitWhile re-checks every frame and passes only once the scene reports ready and the
            // loading window is not showing.
            yield return new WaitWhile(() => !_sceneManager.IsReady() || _windowManager.GetWindow<LoadingLevelWindow>().IsShowing());
            
            if (boosterList == null || boosterList.Count == 0)
            {
                _signalBus?.Fire(new BoostersStopAppliedSignal());
                yield break;
            }
             
            var booster = BoosterType.Acceleration;
            if (boosterList.Contains(booster))
            {
                Debug.Log($"Start booster {booster}");
                // Yields whatever the FX Show returns before the speed effect is applied.
                yield return _fxAdditionalWorkerManager.Show(Vector3.zero, booster);
                // The as casts skip targets that are not IBoosterProvider and workers that are not
                // WorkerFacade.
                _interactableManager.GetInteractableTargets().ForEach(x => (x as IBoosterProvider)?.AppliedBooster(booster, _settings.AccelerationMultiplier));
                _workerManager.GetAllWorkers().ForEach(x => (x as WorkerFacade)?.SetSpeedMultiplier(_settings.AccelerationMultiplier));
                _interactionBarManager.SetBoosterMultiplier(_settings.AccelerationMultiplier);
                // Waits one frame before checking the next booster.
                yield return null;
            }
            
            booster = BoosterType.StartPack;
            if (boosterList.Contains(booster))
            {
                Debug.Log($"Start booster {booster}");
                yield return _fxAdditionalWorkerManager.Show(Vector3.zero, booster);
                _interactableManager.GetInteractableTargets().ForEach(x => (x as IBoosterProvider)?.AppliedBooster(booster, _settings.StartPack));
                yield return null;
            }
            
            booster = BoosterType.UpgradeBuildings;
            if (boosterList.Contains(booster))
            {
                Debug.Log($"Start booster {booster}");
                var buildings = _buildingManager.GetAllBoosterProvider();
                foreach (var building in buildings)
                {
                    // Each building gets its own coroutine, and the booster is applied from the
                    // callback passed to the FX Show.
                    _asyncManager.StartCoroutine(_fxUpgradeBuilding.Show(building as Game.Managers.BuildingManager.Interfaces.IBuilding, () =>
                    {
                        // The lambda captures the booster variable itself, which is not reassigned
                        // after UpgradeBuildings, and the foreach variable is fresh on each
                        // iteration, so each callback targets its own building.
                        building.AppliedBooster(booster);
                    }));
                }   
                // A fixed four-second wait, not a join on the per-building coroutines, before the
                // stop signal.
                yield return new WaitForSeconds(4);
            }
            
            // Fired after all three checks, whichever of them ran.
            _signalBus?.Fire(new BoostersStopAppliedSignal());
        }
        
        public void Dispose()
        {
            // Covers the case where no pass was ever started.
            if(_coroutine != null)
                _asyncManager?.StopCoroutine(_coroutine);
            _signalBus?.Unsubscribe<BoostersStartAppliedSignal>(OnBoostersStartApplied);
        }
    }
}
