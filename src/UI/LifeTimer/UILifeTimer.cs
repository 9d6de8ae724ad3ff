/*
 * Each frame reads the remaining time from LifesManager and shows either a countdown or a
 * localized "full" message, by keeping exactly one of two Text objects active. Construct starts
 * with the timer visible and the full text hidden, subscribes to localization changes and
 * localizes once right away. SetTimer toggles the two objects only when the wrong one is showing.
 */
namespace Game.UI.LifeTimer
{
    using System;
    using Managers.LifesManager;
    using Systems.LocalizationSystem;
    using Zenject;
    using UnityEngine;
    using UnityEngine.UI;

    public class UILifeTimer : MonoBehaviour
    {
        [SerializeField] private Text _full;

        private LifesManager _lifesManager;

        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;

        [SerializeField] private Text _timer;

        #region Public methods

        [Inject]
        public void Construct(LifesManager lifesManager, LocalizationSystem localizationSystem, SignalBus signalBus)
        {
            _lifesManager = lifesManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;

            _timer.gameObject.SetActive(true);
            _full.gameObject.SetActive(false);

            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            Localize();
        }

        #endregion

        #region Private methods

        private void Localize()
        {
            _full.text = _localizationSystem._("ui.mainmenu.fullheart");
        }

        public void Update()
        {
            // Does nothing until Construct has set the manager, so frames before injection are
            // skipped.
            if (_lifesManager != null) SetTimer(_lifesManager.CurrentLastTime);
        }

        private void SetTimer(double time)
        {
            if (time > 0)
            {
                // SwapText flips both objects, so it relies on exactly one being active, as
                // Construct sets them up.
                if (!_timer.gameObject.activeSelf) SwapText();

                _timer.text = TimeToString(time);
            }
            else
            {
                // Zero or negative time means nothing is left to count down, so the full message
                // is shown.
                if (!_full.gameObject.activeSelf) SwapText();
            }
        }

        private void SwapText()
        {
            _timer.gameObject.SetActive(!_timer.gameObject.activeSelf);
            _full.gameObject.SetActive(!_full.gameObject.activeSelf);
        }

        private string TimeToString(double time)
        {
            // The cast applies to time before dividing. Example: 3725.9 gives hours 1, (int)125.9
            // = 125, so minutes 2 and seconds 5, shown as "01:02:05".
            var hours = (int)time / 3600;
            var minutes = (int)(time - hours * 3600) / 60;
            var seconds = (int)(time - hours * 3600) % 60;

            // Under an hour the hours field is dropped, e.g. 125 seconds shows "02:05".
            if (hours == 0) return string.Format("{0:D2}:{1:D2}", minutes, seconds);

            return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
        }

        private void OnDestroy()
        {
            // Removes the localization handler added in Construct.
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }

        #endregion
    }
}
