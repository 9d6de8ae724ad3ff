/*
 * Tap-mash state in which each tap makes the object hop slightly and adds one to a progress value.
 * While IsCooldown is on, that value drains by elapsed seconds on each tick. The first tap moves
 * the state from the idle Fail state into Process. Reaching FloatParam0 finishes the interaction
 * and sets Complete. Draining to zero calls ResetState, which returns to Fail and restores the
 * starting position. Entering also fires a bonus update and starts an optional effect lasting the
 * interaction time.
 */
using DG.Tweening;
using Game.Effects.FXPlayer;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.UI.TapableBar.Signals;
using UnityEngine;

namespace Game.Entities.Interactable.States
{

    public class ManyTapState : TapableState
    {
        /// <summary>
        /// Fail doubles as the initial state: ResetState sets it, and the next tap starts again
        /// from zero.
        /// </summary>
        private enum EState
        {
            Fail,
            Process,
            Complete
        }

        private EState _state;
        private float _processInteract = 0;
        private FXPlayable _fxPlayable;
        private Vector3 _initPosition;
        
        /// <summary>
        /// When SetCooldown turns this off, progress only rises and never drains.
        /// </summary>
        private bool IsCooldown = true;

        public override void Enter()
        {
            base.Enter();

            // Captured on entry so ResetState can undo any offset left by jump tweens.
            _initPosition = transform.localPosition;

            ResetState();

            Interactable = true;
            _signalBus?.Fire(new UpdateBonusSignal { BonusType = BonusType.MultifunctionalHammer });
            
            if (FXSettings.OnStarted != null)
            {
                _fxPlayable = _fxPlayer.Play(FXSettings.OnStarted, new VectorPositionProvider(transform.position + Vector3.back * 2),
                    BalanceSettings.InteractionTime);
            }
        }

        public override void Tick()
        {
            base.Tick();

            // Example: with FloatParam0 = 5, a first tap gives 1 and the bar shows 0.2. Without
            // another tap it drains to zero in about a second and the state resets.
            if (IsCooldown && _state == EState.Process && _processInteract >= 0)
            {
                _processInteract -= Time.deltaTime;

                _signalBus.Fire(new TapableBarUpdatedSignal { Value = _processInteract / BalanceSettings.FloatParam0, ManyInteractState = this });
                
                if (_processInteract <= 0)
                {
                    ResetState();
                }
            }
        }

        public override void OnInteractionStarted()
        {
            // Does not call base.OnInteractionStarted. It only marks the interaction as active and
            // hops.
            _isInteractaion = true;
            Jump();
            
            if (_state == EState.Fail)
            {
                _processInteract++;
                _signalBus.Fire(new TapableBarStartedSignal { ManyInteractState = this, Value = _processInteract / BalanceSettings.FloatParam0 });
                _state = EState.Process;
            }
            else if (_state == EState.Process)
            {
                _processInteract++;
            }

            // Checked after either branch, so with FloatParam0 = 1 the very first tap completes at
            // once.
            if (_processInteract >= BalanceSettings.FloatParam0)
            {
                OnInteractionFinished();
            }
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            Jump();
            base.OnInteractionFinished(multiplier);
            // Complete is set after the base finish. From then on Tick no longer drains, and taps
            // no longer add points.
            _state = EState.Complete;
            _signalBus.Fire(new TapableBarStopedSignal { ManyInteractState = this });
        }
        
        public override void Exit()
        {
            base.Exit();
            
            _fxPlayable?.Stop();
        }

        public override void Jump()
        {
            base.Jump();
            // A single hop 0.05 units high over 0.1 s, landing back at the current position.
            transform.DOJump(transform.position, 0.05f, 1, 0.1f);
        }

        public bool IsEndInteraction()
        {
            return IsCompleted() || _state == EState.Fail;
        }

        public bool IsCompleted()
        {
            return _state == EState.Complete;
        }

        public void SetCooldown(bool isCooldown)
        {
            IsCooldown = isCooldown;
        }

        public bool IsStarted => _state == EState.Process;

        public void ResetState()
        {
            _state = EState.Fail;
            _processInteract = 0;
            
            _signalBus.Fire(new TapableBarStopedSignal { ManyInteractState = this });
            // DOComplete snaps running tweens to their end first, so a jump still in progress
            // cannot overwrite the restored position.
            transform.DOComplete();
            transform.localPosition = _initPosition;
        }
    }
}
