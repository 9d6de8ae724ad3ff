/*
 * Registry of the buildings placed in the level. Registering a building also applies upgrade
 * limits from the level's BuildingsAsset when one is bound. Queries go through registered
 * buildings in registration order and select them by the interface they implement.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BuildingManager.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Managers.BuildingManager
{
    public class BuildingManager
    {
        private readonly BuildingsAsset _buildingsAsset;
        private readonly List<IBuilding> _buildings = new List<IBuilding>();

        /// <summary>
        /// Optional because BuildingManagerInstaller binds an asset only when one matches the
        /// current level.
        /// </summary>
        public BuildingManager([InjectOptional] BuildingsAsset buildingsAsset)
        {
            _buildingsAsset = buildingsAsset;
        }

        public void RegisterBuilding(IBuilding building)
        {
            _buildings.Add(building);
            SetBuildingSettings(building);
        }

        public void SetBuildingSettings(IBuilding building)
        {
            // With no asset for the level, buildings register without any state limits.
            if (_buildingsAsset == null)
            {
                return;
            }

            // Only upgrade providers with a non-empty goal tag are configured. First throws
            // InvalidOperationException if the asset has no entry with that tag.
            if (building is IUpgradeProvider provider && !string.IsNullOrEmpty(building.GetGoalTag()))
            {
                var settings = _buildingsAsset.Settings.First(x => x.Tag == building.GetGoalTag());
                provider.SetMaxState(settings.MaximumState);
                provider.SetStartState(settings.StartState);
            }
        }

        /// <summary>
        /// Returns the first registered building that currently provides the requested worker type,
        /// or null if none does.
        /// </summary>
        public IWorkerProviderBuilding GetBuildingForWorkerType(EWorkerType workerType)
        {
            foreach (var building in _buildings)
            {
                if (building is IWorkerProviderBuilding availableProvider &&
                    availableProvider.IsProvideWorkers() &&
                    availableProvider.GetProvidedWorkerType() == workerType)
                {
                    return availableProvider;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Builds a new array on each call; the array is empty if no booster providers are
        /// registered.
        /// </summary>
        public IBoosterProvider[] GetAllBoosterProvider()
        {
            var result = new List<IBoosterProvider>();
            
            foreach (var building in _buildings)
            {
                if (building is IBoosterProvider availableProvider)
                {
                    result.Add(availableProvider);
                }
            }

            return result.ToArray();
        }

        public IResourceProviderBuilding[] GetResourceProvider()
        {
            var result = new List<IResourceProviderBuilding>();
            
            foreach (var building in _buildings)
            {
                if (building is IResourceProviderBuilding availableProvider)
                {
                    result.Add(availableProvider);
                }
            }

            return result.ToArray();
        }
    }
}
