/*
 * Loads a level's LevelSettings asynchronously from Resources (for example,
 * LevelSettings/Level3Settings for level 3) and skips the callback once disposed.
 */
using System;
using UnityEngine;

namespace Game.Managers.LevelSettingsManager
{
    public class LevelSettingsProviderFromResources : ILevelSettingsProvider, IDisposable
    {
        private bool _isDisposed;

        public void Dispose()
        {
            _isDisposed = true;
        }

        public void GetLevelSettings(int level, Action<LevelSettings> callback)
        {
            ResourceRequest resourceRequest = Resources.LoadAsync<LevelSettings>($"LevelSettings/Level{level}Settings");

            resourceRequest.completed += x =>
            {
                if (!_isDisposed)
                {
                    // The as cast gives null for a missing or mismatched asset, and that null is
                    // passed on to the callback.
                    callback.Invoke((resourceRequest.asset) as LevelSettings);
                }
            };
        }
    }
}
