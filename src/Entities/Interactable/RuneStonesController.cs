/*
 * Drives a rune-stone puzzle in which the buttons in Buttons must be pressed in array order. Click
 * counts each correct press and plays a Spine animation for it. A wrong press plays a fail
 * animation and sound, resets the count and returns every button. Once all buttons are pressed,
 * the object leaves its path, drops two sorting layers, is realigned and stops taking clicks.
 */
using System.Linq;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Entities.Interactable.States;
using Game.Managers.AudioManager;
using Game.Systems.VirtualSortingSystem;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable
{
    public class RuneStonesController : SteeringStateController
    {
        [Inject] private AudioManager _audioManager;
        public SkeletonAnimation SkeletonAnimation;
        private IPathController _pathController;
        private Collider2D _collider2D;

        [Inject]
        public void Construct(IPathController pathController)
        {
            _pathController = pathController;
            SkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            _collider2D = GetComponentInChildren<Collider2D>();
            SkeletonAnimation?.Initialize(false);
        }

        public override Bounds GetBounds()
        {
            // At position (0, 0, 0) the box is centred at (0, 0.2, 0) and spans -0.4 to 0.8 in
            // height.
            return new Bounds(transform.position + Vector3.up * 0.2f, Vector3.one * 1.2f);
        }

        public void PlayAnimation(string animationName)
        {
            SkeletonAnimation.AnimationName = animationName;
        }

        public override void Click(IButton button)
        {
            // After the last correct press the counter equals Buttons.Length, so any further click
            // is ignored.
            if (_countPressedButton == Buttons.Length)
                return;

            if (Buttons[_countPressedButton] == (ButtonController) button)
            {
                if (_countPressedButton == 0)
                    PlayAnimation("1");
                else if (_countPressedButton == 1)
                    PlayAnimation("3");
                else
                    PlayAnimation("5");

                _countPressedButton++;
                button.Complete();

                if (IsFinished())
                {
                    _pathController.DetachFromPath();
                    Layer -= 2;
                    _alignManager.Realign(this);
                    _collider2D.enabled = false;
                    _signalBus.Fire(new StateChangedSignal());
                }
            }
            else
            {
                // The fail animation matches the progress lost: one correct press shows "2", two
                // show "4", and none shows nothing. Example: pressing Buttons[0] and then
                // Buttons[2] plays "1", then "2", and resets the count to zero.
                if (_countPressedButton == 1)
                    PlayAnimation("2");
                else if (_countPressedButton == 2)
                    PlayAnimation("4");

                _countPressedButton = 0;
                _audioManager.Play(
                    (CurrentState as BaseState)?.AudioSettings.Special1, AudioManager.EPlayMode.Single
                );
                foreach (var buttonController in Buttons)
                    buttonController.Return();
            }
        }

        private bool IsFinished()
        {
            return _countPressedButton >= Buttons.Length;
        }

        public override bool IsLastState()
        {
            return CurrentState == States.Last();
        }
    }
}
