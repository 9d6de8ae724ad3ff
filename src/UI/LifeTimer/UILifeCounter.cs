/*
 * Holds the save manager and signal bus. On injection it subscribes its handler to
 * LevelSettingsUpdatedSignal and removes that same handler when destroyed.
 */
using System;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.LifeTimer
{
    public class UILifeCounter : MonoBehaviour
    {
        #region Data

        private SignalBus _signalBus;

        private ISaveManager _saveManager;

        #endregion


        #region Public methods

        [Inject]
        public void Construct(SignalBus signalBus, ISaveManager saveManager)
        {
            _saveManager = saveManager;
            _signalBus = signalBus;
            _signalBus?.Subscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsInitialized);
        }

        #endregion

        void OnLevelSettingsInitialized()
        {
        }

        private void OnDestroy()
        {
            // The same method group as in Construct must be passed so the signal bus can match and
            // remove the subscription.
            _signalBus?.Unsubscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsInitialized);
        }
    }
}
