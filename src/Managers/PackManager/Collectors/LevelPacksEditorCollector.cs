/*
 * Collector that reports every scene and pack as present and loaded but never loads anything.
 * Scene lookup returns null, GetLevelSettings never calls its callback, both TryLoad methods
 * report None, and the load and save calls do nothing.
 */
using System;
using Game.Managers.LevelSettingsManager;
using Game.Managers.PackManager.Interfaces;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Managers.PackManager.Collectors
{
    public class LevelPacksEditorCollector : IPackCollector, ILevelSettingsProvider
    {
        public AsyncOperation GetCurrentScene(string sceneName)
        {
            return null;
        }

        /// <summary>
        /// The callback is never invoked, so callers waiting on it receive no settings.
        /// </summary>
        public void GetLevelSettings(int level, Action<LevelSettings> callback)
        {
        }

        public bool ContainsScene(string sceneName)
        {
            return true;
        }

        public bool IsLoadedCurrentLevelPack()
        {
            return true;
        }

        public bool IsLoadingAllLevelPacks()
        {
            return true;
        }

        public ECheckingPackState TryLoadNextLevelPack()
        {
            return ECheckingPackState.None;
        }

        public ECheckingPackState TryLoadLevelPack(int level)
        {
            return ECheckingPackState.None;
        }

        public bool IsLoadedAllLevelPacks()
        {
            return true;
        }

        public void LoadAllLevelPacks()
        {
        }

        public void SaveSettings()
        {
        }
    }
}
