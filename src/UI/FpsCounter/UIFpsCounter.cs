/*
 * Shows the frame rate, averaged over each measuring window, in a Text on the same object, only
 * while dev mode is on. The text starts hidden and is toggled by the dev-mode signal, which
 * Construct subscribes to and OnDestroy leaves.
 */
using System;
using Game.Helpers.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.FpsCounter
{
    public class UIFpsCounter : MonoBehaviour
    {
        public string FormattedString = "{0} FPS";
        public float updateRateSeconds = 2f;
        private float _dt;
        private float _fps;
        private int _frameCount;
        private SignalBus _signalBus;
        private Text _text;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
            _text = GetComponent<Text>();
            _text.enabled = false;
            _signalBus?.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
        }

        private void Update()
        {
            _frameCount++;
            // Unscaled time keeps the rate correct when Time.timeScale changes.
            _dt += Time.unscaledDeltaTime;
            // The window is 1 / updateRateSeconds, so the default of 2 refreshes after more than
            // 0.5 s; 30 frames over 0.51 s give 58.8, shown as "59 FPS".
            if (_dt > 1.0 / updateRateSeconds)
            {
                _fps = _frameCount / _dt;
                _frameCount = 0;
                _dt = 0;

                _text.text = string.Format(FormattedString, Mathf.RoundToInt(_fps));
            }
        }

        private void OnDevModeChanged(DevModeChangedSignal signal)
        {
            _text.enabled = signal.Flag;
        }

        private void OnDestroy()
        {
            _signalBus?.Unsubscribe<DevModeChangedSignal>(OnDevModeChanged);
        }
    }
}
