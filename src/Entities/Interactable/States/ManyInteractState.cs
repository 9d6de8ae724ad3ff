/*
 * Reports the progress of a tap-mashing challenge to a tapable bar through signals. The challenge
 * starts when an interaction begins, and it ends in Fail when the value drains to zero or in
 * Complete once it passes FloatParam0. Callers poll IsEndInteraction, IsCompleted and Tapping to
 * react, and ResetState returns everything to the idle None state.
 */
using Game.UI.TapableBar.Signals;
using UnityEngine;

namespace Game.Entities.Interactable.States
{

    /// <summary>
    /// Tap-held progress bar; Tap adds one per call, the bar drains by elapsed seconds and fills toward FloatParam0.
    /// </summary>
    public class ManyInteractState : BaseState
    {
        /// <summary>
        /// None before any interaction, Process while the bar is live, then Fail or Complete until
        /// ResetState runs.
        /// </summary>
        private EState _state;
        private float _processInteract = 0;
        private bool _isTap = false;

        public override void Enter()
        {
            base.Enter();

            ResetState();
        }
        
        public override void Tick()
        {
            base.Tick();
            
            // Example: with FloatParam0 = 10 and a value of 3, the bar shows 0.3. Left untapped,
            // it reaches zero and fails after about 3 seconds.
            if (_state == EState.Process && _processInteract >= 0)
            {
                _processInteract -= Time.deltaTime;

                _signalBus.Fire(new TapableBarUpdatedSignal { ManyInteractState = this, Value = _processInteract / BalanceSettings.FloatParam0 });
                
                if (_processInteract <= 0)
                {
                    _state = EState.Fail;
                    _signalBus.Fire(new TapableBarUpdatedSignal { ManyInteractState = this, Value = 0 });
                }
            }
        }
        
        public override void OnInteractionStarted()
        {
            base.OnInteractionStarted();
            // Every interaction start adds one point and puts the state in Process, even if it was
            // already in Process.
            _processInteract++;
            _signalBus.Fire(new TapableBarStartedSignal { ManyInteractState = this, Value = _processInteract / BalanceSettings.FloatParam0 });
            _state = EState.Process;
        }

        public override void OnInteractionProcessed(string e) { }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            Jump();
            base.OnInteractionFinished(multiplier);
            _signalBus.Fire(new TapableBarStopedSignal { ManyInteractState = this });
        }

        public bool IsEndInteraction()
        {
            return IsCompleted() || _state == EState.Fail;
        }

        public bool IsCompleted()
        {
            return _state == EState.Complete;
        }

        public bool IsStarted => _state == EState.Process;

        private enum EState
        {
            None,
            Process,
            Fail,
            Complete
        }

        public void ResetState()
        {
            _state = EState.None;
            _processInteract = 0;
            // Fires the stop signal on every reset, including the one from Enter.
            _signalBus.Fire(new TapableBarStopedSignal { ManyInteractState = this });
        }

        public void Tap()
        {
            if (_state == EState.Process)
            {
                // The flag is read and cleared by Tapping, so a caller sees at most one pending
                // tap per poll, however many taps arrived.
                _isTap = true;
                _processInteract++;
                // The comparison is strict. With FloatParam0 = 10, a value of 9.6 needs one tap to
                // reach 10.6 and complete, while reaching exactly 10 is not enough.
                if (_processInteract > BalanceSettings.FloatParam0)
                {
                    _state = EState.Complete;
                    _signalBus.Fire(new TapableBarUpdatedSignal { ManyInteractState = this, Value = 1});
                }
            }
        }

        public bool Tapping()
        {
            if (!_isTap)
                return false;
            
            _isTap = false;
            return true;
        }
    }
}
