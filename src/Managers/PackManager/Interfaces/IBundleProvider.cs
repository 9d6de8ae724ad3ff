/*
 * Fetches a bundle asset by path, either async or not, and delivers it through a callback in both
 * cases; T must derive from UnityEngine.Object.
 */
using System;
using Game.Managers.LevelSettingsManager;
using UnityEngine;

namespace Game.Managers.PackManager.Interfaces {
    public interface IBundleProvider {

        void GetAssetFromBundleAsync<T>(string path, Action<T> callback) where T : UnityEngine.Object;

        void GetAssetFromBundle<T>(string path, Action<T> callback) where T : UnityEngine.Object;

    }
}
