/*
 * Shows the rating window after certain completed levels until the player is marked as rated, and
 * keeps that state saved. The constructor loads the saved Settings from common storage and
 * subscribes to level-completion signals. A matching level starts a coroutine that waits a quarter
 * second, opens RateWindow, then records the show time and first-show flag through ShowedWindow.
 * Rated sets the rated flag, which stops any later scheduling, and every change to Settings is
 * written back to common storage at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.AsyncManager;
using Game.Managers.NetworkTimeManager;
using Game.Managers.RemoteSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.RateWindow;
using UnityEngine;
using Zenject;

namespace Game.Managers.RateManager
{
    public class RateManager : IDisposable
    {
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly ISaveManager _saveManager;
        private readonly Settings _settings;
        private readonly SignalBus _signalBus;
        private readonly NetworkTimeManager.NetworkTimeManager _timeManager;
        private readonly WindowManager _windowManager;
        private readonly RemoteSettingsManager.RemoteSettingsManager _remoteSettingsManager;
        private readonly RateSettings _rateSettings;
        /// <summary>
        /// Handle of the pending delayed show; it is non-null from scheduling until WaitEmptyScreen
        /// finishes, so another level completion in that span schedules nothing.
        /// </summary>
        private Coroutine _waiting;

        public RateManager(SignalBus signalBus, WindowManager windowManager, ISaveManager saveManager,
            AsyncManager.AsyncManager asyncManager, NetworkTimeManager.NetworkTimeManager timeManager, RateSettings rateSettings,
            RemoteSettingsManager.RemoteSettingsManager remoteSettingsManager)
        {
            _saveManager = saveManager;
            _asyncManager = asyncManager;
            _signalBus = signalBus;
            _windowManager = windowManager;
            _remoteSettingsManager = remoteSettingsManager;

            _timeManager = timeManager;
            _rateSettings = rateSettings;
            // One Settings object is kept for the manager's lifetime; ShowedWindow and Rated
            // change it in place and then save it.
            _settings = _saveManager.GetCommonStorage().GetRateManagerSettings();
            _signalBus.Subscribe<LevelCompletedManager.LevelCompletedSignal>(s =>
            {
                // Example: Levels is {3, 7}, the player is not rated and nothing is pending;
                // completing level 7 schedules the window, and the first-event argument is true
                // only while IsFirstRateEvent is still false.
                if (!IsRated() && IsRateLevel(s.Level) && _waiting == null)
                    _waiting = _asyncManager.StartCoroutine(WaitEmptyScreen(ERateTrigger.Unknown, !_settings.IsFirstRateEvent));
            });
        }

        public void Dispose()
        {
         
        }

        public bool IsRateLevel(int level)
        {
            return _rateSettings.Levels.Any(lvl => lvl == level);
        }

        public bool IsRated()
        {
            return _settings.IsRated;
        }

        public void ShowedWindow(bool isFirstRateEvent = false)
        {
            // The flag is only ever set to true; a false argument leaves an earlier true in place.
            if (isFirstRateEvent)
            {
                _settings.IsFirstRateEvent = true;
            }

            _settings.LastTime = _timeManager.GetTotalSeconds();
            _saveManager.GetCommonStorage().SetRateManagerSettings(_settings);
        }

        public void Rated()
        {
            _settings.IsRated = true;
            _saveManager.GetCommonStorage().SetRateManagerSettings(_settings);
        }

        private IEnumerator WaitEmptyScreen(ERateTrigger trigger, bool isFirstEvent)
        {
            
            // The window opens only after the quarter-second wait, and the show is recorded only
            // after Show returns.
            yield return new WaitForSeconds(.25f);
            _windowManager.Show<RateWindow>();
            ShowedWindow(isFirstEvent);
            _waiting = null;
        }

        [Serializable]
        public class Settings
        {
            public bool IsRated;
            public bool IsFirstRateEvent;
            public double LastTime;
        }

        [Serializable]
        public class RateSettings
        {
            public int[] Levels;
        }
    }
}
