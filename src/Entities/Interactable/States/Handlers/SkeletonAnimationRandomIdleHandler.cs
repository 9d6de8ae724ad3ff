/*
 * Plays a Spine idle animation with an occasional second idle, and an interaction animation while
 * the BaseState on the same GameObject reports interaction. Update polls IsInteractaion and
 * switches animations only when _state changes, then counts _timeout down. After a random wait in
 * IdleName it plays Idle2Name once for the length of that animation, then returns to IdleName with
 * a new random wait. _current holds the last name passed to PlayAnimation and selects the branch.
 */
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States.Handlers
{
    public class SkeletonAnimationRandomIdleHandler : MonoBehaviour
    {
        private SignalBus _signalBus;

        public SkeletonAnimation SkeletonAnimation;

        public string IdleName;
        public string Idle2Name;
        public string InteractName;

        /// <summary>
        /// Bounds in seconds for the random wait spent in IdleName before Idle2Name plays.
        /// </summary>
        public float UpperRange = 6f;
        public float LowerRange = 4f;

        private BaseState _baseState;

        private float _timeout;
        private string _current;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
            _baseState = GetComponent<BaseState>();

            if (SkeletonAnimation == null)
            {
                SkeletonAnimation = GetComponent<SkeletonAnimation>();
            }

            SkeletonAnimation?.Initialize(false);
        }

        private void Start()
        {
            _timeout = Random.Range(LowerRange, UpperRange);
            PlayAnimation(IdleName);

            var current = SkeletonAnimation.AnimationState.GetCurrent(0);

            // Starts the first idle at a random point in the animation so objects created together
            // do not play in step.
            var range = Random.Range(current.AnimationStart, current.AnimationEnd);

            current.TrackTime = range;
        }

        private EState _state = EState.Stop;

        private void Update()
        {
            if (_baseState.IsInteractaion() && _state == EState.Stop)
            {
                OnInteractionStart();
            }

            if (!_baseState.IsInteractaion() && _state == EState.Start)
            {
                OnInteractionStop();
            }

            _timeout -= Time.deltaTime;

            // While InteractName plays, neither branch matches and _timeout keeps falling; once
            // interaction stops and IdleName is set, a timeout already below zero moves to
            // Idle2Name in that same frame.
            if (_timeout < 0)
            {
                if (_current == IdleName)
                {
                    PlayAnimation(Idle2Name);
                    var track = SkeletonAnimation.AnimationState.GetCurrent(0);
                    track.TrackTime = 0;
                    // The wait becomes the end time of Idle2Name's track, so it runs once before
                    // IdleName returns.
                    _timeout = track.AnimationEnd;
                }
                else if (_current == Idle2Name)
                {
                    PlayAnimation(IdleName);
                    _timeout = Random.Range(LowerRange, UpperRange);
                }
            }
        }

        public void PlayAnimation(string animationName)
        {
            SkeletonAnimation.AnimationName = animationName;
            _current = animationName;
        }

        private void OnInteractionStart()
        {
            _state = EState.Start;
            PlayAnimation(InteractName);
        }

        private void OnInteractionStop()
        {
            _state = EState.Stop;
            PlayAnimation(IdleName);
        }

        private enum EState
        {
            /// <summary>
            /// Проигрывается анимация запуска
            /// </summary>
            Start,
            /// <summary>
            /// Проигрывается анимация остановки
            /// </summary>
            Stop
        }
    }
}
