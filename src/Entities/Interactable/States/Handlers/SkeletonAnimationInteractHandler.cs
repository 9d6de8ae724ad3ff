/*
 * Switches a Spine skeleton between an idle and an interaction animation by polling the BaseState
 * on the same GameObject each frame. Construct finds the BaseState and the skeleton, Start plays
 * the idle animation, and Update compares IsInteractaion with the private EState so a new
 * animation name is set only when interaction begins or ends.
 */
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States.Handlers
{
    public class SkeletonAnimationInteractHandler : MonoBehaviour
    {
        private float _latestNecessaryAnimationTime;

        private SignalBus _signalBus;

        public SkeletonAnimation SkeletonAnimation;

        public string IdleName;
        public string InteractName;

        private BaseState _baseState;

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
            PlayAnimation(IdleName);
        }

        private EState _state = EState.Stop;

        private void Update()
        {
            // _state starts as Stop, so the first frame with interaction running switches to
            // InteractName; later frames leave the animation alone until interaction ends.
            if (_baseState.IsInteractaion() && _state == EState.Stop)
            {
                OnInteractionStart();
            }

            if(!_baseState.IsInteractaion() && _state == EState.Start)
            {
                OnInteractionStop();
            }
        }

        public void PlayAnimation(string animationName)
        {
            // Assigning AnimationName makes SkeletonAnimation play that animation on its first
            // track.
            SkeletonAnimation.AnimationName = animationName;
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
