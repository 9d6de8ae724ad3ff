/*
 * Shakes and pulses the clock icon in an endless loop during a warning phase.
 * BronzeTimeRestoreSignal and ThirtySecondTimeoutSignal start the loop.
 * ThirtySecondTimeRestoreSignal and TimeoutSignal kill it. GamePauseChangedSignal pauses and
 * resumes it.
 */
using DG.Tweening;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.TimeManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.TimeDisplay
{
    public class UIClock : MonoBehaviour
    {
        private SignalBus _signalBus;
        private Sequence _sequence;
        
        [Inject]
        public void Construct(SignalBus signalBus)
        {
            this._signalBus = signalBus;
            this._signalBus?.Subscribe<ThirtySecondTimeRestoreSignal>(this.OnGoldTimeRestore);
            this._signalBus?.Subscribe<TimeoutSignal>(this.OnGoldTimeRestore);
            this._signalBus?.Subscribe<BronzeTimeRestoreSignal>(this.OnGoldTimeout);
            this._signalBus?.Subscribe<ThirtySecondTimeoutSignal>(this.OnGoldTimeout);
            this._signalBus?.Subscribe<GamePauseChangedSignal>(this.OnPauseChanged);
        }

        private void OnGoldTimeRestore()
        {
            this._sequence?.Kill();
        }

        private void OnGoldTimeout()
        {
            // The previous sequence is killed here, so two timeout signals without a restore
            // between them leave only one loop running.
            this._sequence?.Kill();
            // One cycle lasts 1 s: a 0.9 s shake of up to 25 degrees around z, then 0.1 s of rest.
            // Meanwhile the scale grows to 1.05 over the first half second and returns to 1 over
            // the second. SetLoops(-1) repeats the cycle until it is killed.
            this._sequence = DOTween.Sequence()
                .Append(this.transform.DOShakeRotation(0.9f, Vector3.forward * 25, 10, 90))
                .AppendInterval(0.1f)
                .Insert(0, this.transform.DOScale(Vector2.one * 1.05f, 0.5f))
                .Insert(0.5f, this.transform.DOScale(Vector2.one, 0.5f))
                .SetLoops(-1);
        }

        private void OnPauseChanged(GamePauseChangedSignal signal)
        {
            // A true Flag means the game is paused. The null checks cover a pause change that
            // arrives before any loop has started.
            if (signal.Flag)
            {
                this._sequence?.Pause();
            }
            else
            {
                this._sequence?.Play();
            }
        }

        private void OnDestroy()
        {
            this._signalBus?.Unsubscribe<ThirtySecondTimeRestoreSignal>(this.OnGoldTimeRestore);
            this._signalBus?.Unsubscribe<TimeoutSignal>(this.OnGoldTimeRestore);
            this._signalBus?.Unsubscribe<BronzeTimeRestoreSignal>(this.OnGoldTimeout);
            this._signalBus?.Unsubscribe<ThirtySecondTimeoutSignal>(this.OnGoldTimeout);
            this._signalBus?.Unsubscribe<GamePauseChangedSignal>(this.OnPauseChanged);
        }
    }
}
