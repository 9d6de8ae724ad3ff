/*
 * Serializable effect setup: an offset position, prefabs for the started, processed, finished and
 * bonus-applied effects, and a pause value. In the Odin inspector each prefab slot accepts only
 * assets and shows an error unless the prefab carries an FXPlayable component.
 */
using System;
using Game.Effects.FXPlayer;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

namespace Game.Entities.Settings
{
    [Serializable]
    public class FXSettings
    {
        public Vector3       Position;

        [AssetsOnly]
        [ValidateInput("CheckPrefabHasFXPlayable", "Prefab needs to have FXPlayable component.", InfoMessageType.Error)]
        public GameObject OnFinished;

        [AssetsOnly]
        [ValidateInput("CheckPrefabHasFXPlayable", "Prefab needs to have FXPlayable component.", InfoMessageType.Error)]
        public GameObject OnStarted;
        
        [AssetsOnly]
        [ValidateInput("CheckPrefabHasFXPlayable", "Prefab needs to have FXPlayable component.", InfoMessageType.Error)]
        public GameObject OnProcessed;

        [AssetsOnly]
        [ValidateInput("CheckPrefabHasFXPlayable", "Prefab needs to have FXPlayable component.", InfoMessageType.Error)]
        public GameObject OnBonusApplyed;
        
        public float PauseEffect;
        
        private bool CheckPrefabHasFXPlayable(GameObject go)
        {
            // An empty slot passes validation, so unset effects show no error.
            return !go || go.GetComponent<FXPlayable>();
        }
    }
}
