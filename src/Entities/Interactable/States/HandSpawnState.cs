/*
 * Spawn state with a Spine-animated hand. It loops "hit" while a tap is held and returns to
 * looping "idle" when the tap is cancelled. Each DropResources call plays "hit" once and queues
 * "idle". When an animation completes, OnHit spawns the dropped unit if there is one and plays the
 * bonus effect just in front of it.
 */
using Game.Effects.FXPlayer;
using Spine;
using UnityEngine;

namespace Game.Entities.Interactable.States
{
    public class HandSpawnState : EnemySpawnState
    {
        public override void OnInteractionStarted()
        {
            base.OnInteractionStarted();
            _animator.AnimationState.SetAnimation(0, "hit", true);
        }


        public override void OnInteractionCancelled()
        {
            base.OnInteractionCancelled();
            _animator.AnimationState.SetAnimation(0, "idle", true);
        }

        protected override void DropResources()
        {
            base.DropResources();
            _animator.AnimationState.SetAnimation(0, "hit", false);
            // The handler removes itself on its first call, so it runs once per DropResources
            // call.
            _animator.AnimationState.Complete += OnHit;
            _animator.AnimationState.AddAnimation(0, "idle", true, 0f);
        }
        
        private void OnHit(TrackEntry entry)
        {
            if (_resource != null)
            {
                _resource?.Spawn();

                if (FXSettings.OnBonusApplyed != null)
                {
                    // Vector3.back * 2 moves the effect two units along negative z from the unit's
                    // position.
                    _fxPlayer.Play(FXSettings.OnBonusApplyed, new VectorPositionProvider(_resource.GetPosition() + Vector3.back * 2));
                }

            }
            _animator.AnimationState.Complete -= OnHit;
        }

        /// <summary>
        /// Empty override, so this state never plays the inherited jump.
        /// </summary>
        public override void Jump() { }
    }
}
