/*
 * Pauses and resumes every Spine skeleton under a transform in response to GamePauseChangedSignal.
 * Initialize subscribes and gathers the skeletons once, including inactive ones. Pausing saves
 * each skeleton's timeScale and sets it to zero, and resuming writes the saved values back.
 * Dispose removes the subscription.
 */
using Game.Managers.GameManager.Signals;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable
{
    public class SpineAnimationPauseController : IInitializable, System.IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly Transform _transform;
        private SkeletonAnimation[] _spineAnimations;
        private float[] _spineAnimationTimeScales;
        private bool _isPaused;

        public SpineAnimationPauseController(SignalBus signalBus, Transform transform)
        {
            _signalBus = signalBus;
            _transform = transform;
        }

        public void Initialize()
        {
            _signalBus.Subscribe<GamePauseChangedSignal>(OnGamePauseChanged);
            // Skeletons added under the transform after this call are not found, so they are not
            // paused.
            _spineAnimations = _transform.GetComponentsInChildren<SkeletonAnimation>(true);
            _spineAnimationTimeScales = new float[_spineAnimations.Length];
            for (var index = 0; index < _spineAnimationTimeScales.Length; index++)
            {
                _spineAnimationTimeScales[index] = 1f;
            }
        }

        private void OnGamePauseChanged(GamePauseChangedSignal obj)
        {
            // The pause manager repeats the signal on every set; only a change is acted on, so a
            // second pause does not save the already stopped scales.
            if (obj.Flag == _isPaused) return;
            _isPaused = obj.Flag;
            if (_spineAnimations != null)
            {
                for (var index = 0; index < _spineAnimations.Length; index++)
                {
                    if (obj.Flag)
                    {
                        _spineAnimationTimeScales[index] = _spineAnimations[index].timeScale;
                        // Example: a skeleton running at 1.5 is stored as 1.5 and stopped, and on
                        // resume it gets 1.5 again.
                        _spineAnimations[index].timeScale = 0;
                    }
                    else
                    {
                        _spineAnimations[index].timeScale = _spineAnimationTimeScales[index];
                    }
                }
            }
        }

        public void Dispose()
        {
            // TryUnsubscribe does not throw if the handler was never subscribed.
            _signalBus.TryUnsubscribe<GamePauseChangedSignal>(OnGamePauseChanged);
        }
    }
}
