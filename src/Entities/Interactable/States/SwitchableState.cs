/*
 * Moves an object toward a configured position and back. Enter records the current position,
 * Moving tweens to NextStatePosition over the interaction time and then snaps back to the start,
 * and Exit restores the start as well. Attach and Detach toggle the path attachment flag, and
 * jumping does nothing.
 */
using DG.Tweening;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Managers.AudioManager;
using UnityEngine;
using Zenject;
using BalanceSettings = Game.Entities.Settings.BalanceSettings;

#pragma warning disable 0108

namespace Game.Entities.Interactable.States
{
    public class SwitchableState : BaseState
    {
        public Vector3 NextStatePosition;
        private Vector3 _startPosition;
        private Sequence _movingTweenSequence;

        public override void Enter()
        {
            _startPosition = transform.position;
        }

        public override void Exit()
        {
            base.Exit();
            transform.position = _startPosition;
        }
        
        public void Attach()
        {
            PathSettings.Attached = true;
        }
        
        public void Detach()
        {
            PathSettings.Attached = false;
        }
        
        public override void Jump()
        {
        }

        public void Moving()
        {
            // A new move starts only when none exists or the previous one has stopped playing, so
            // repeated calls during a move do not restart it.
            if (_movingTweenSequence == null || !_movingTweenSequence.IsPlaying())
            {
                _movingTweenSequence = DOTween.Sequence();
                _movingTweenSequence
                    .Append(transform.DOMove(NextStatePosition, BalanceSettings.InteractionTime + 0.001f))
                    .AppendCallback(() => { transform.position = _startPosition; });
            }
        }
    }
}
