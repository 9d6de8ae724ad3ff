/*
 * Stretches this layer sideways while a bonus is unblocked and puts it back when a window closes.
 * On the unblock signal it saves its position and size, widens itself to twice the screen width at
 * the same height, and moves its x to the signal's rect. On the close signal it restores the saved
 * values. A flag makes a close without a prior unblock leave the layer untouched.
 */
using System;
using Game.UI.Windows.Signals;
using Game.UI.Windows.TutorialWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TutorialWindow
{
    public class BonusBlockedLayer : MonoBehaviour, IDisposable
    {
        private bool _isBonusUnblocked = false;
        private Vector3 _position;
        private RectTransform _rectTransform;
        private SignalBus _signalBus;
        private Vector2 _size;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _rectTransform = GetComponent<RectTransform>();

            _signalBus = signalBus;
            _signalBus?.Subscribe<BonusUnblockedSignal>(OnBonusUnblocked);
            _signalBus?.Subscribe<CloseWindowSignal>(OnCloseWindow);
        }

        public void OnBonusUnblocked(BonusUnblockedSignal signal)
        {
            if (signal.Rect != null)
            {
                _position = _rectTransform.position;
                _size = _rectTransform.sizeDelta;

                // Only the width changes: height stays sizeDelta.y and width becomes Screen.width
                // * 2, e.g. 2160 on a 1080-pixel-wide screen.
                _rectTransform.sizeDelta = _rectTransform.sizeDelta.y * Vector2.up + Vector2.right * Screen.width * 2;
                _rectTransform.position = new Vector2(signal.Rect.position.x, _rectTransform.position.y);

                _rectTransform.ForceUpdateRectTransforms();

                _isBonusUnblocked = true;
            }
        }

        public void OnCloseWindow(CloseWindowSignal signal)
        {
            if (_isBonusUnblocked)
            {
                _rectTransform.position = _position;

                _rectTransform.sizeDelta = _size;
                _rectTransform.ForceUpdateRectTransforms();
                _isBonusUnblocked = false;
            }
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<BonusUnblockedSignal>(OnBonusUnblocked);
            _signalBus?.Unsubscribe<CloseWindowSignal>(OnCloseWindow);
        }
    }
}
