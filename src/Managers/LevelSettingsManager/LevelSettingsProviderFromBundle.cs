/*
 * Loads a level's LevelSettings asynchronously from an asset bundle, using a path built from the
 * level number, and drops the result once disposed.
 */
using Game.Managers.PackManager.Interfaces;
using System;

namespace Game.Managers.LevelSettingsManager
{
    public class LevelSettingsProviderFromBundle : ILevelSettingsProvider, IDisposable
    {
        private bool _isDisposed;
        private readonly IBundleProvider _bundleProvider;
        private const string _path = "Assets/Levels/";
   
        public LevelSettingsProviderFromBundle(IBundleProvider bundleProvider)
        {
            _bundleProvider = bundleProvider;
        }


        public void Dispose()
        {
            _isDisposed = true;
        }

        public void GetLevelSettings(int level, Action<LevelSettings> callback)
        {
            // Example: level 3 requests Assets/Levels/3/Resources/LevelSettings/Level3Settings.
            _bundleProvider.GetAssetFromBundleAsync($"{_path}{level}/Resources/LevelSettings/Level{level}Settings", (LevelSettings x) =>
             {
                 // Results that arrive after Dispose are discarded.
                 if (!_isDisposed)
                 {
                     callback.Invoke(x);
                 }
             });
        }
    }
}
