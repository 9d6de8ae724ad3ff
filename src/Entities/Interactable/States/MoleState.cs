/*
 * Tap state that animates the object's scale. It grows from zero to full size after entering, and
 * shrinks toward zero when an interaction starts, both over BalanceSettings.InteractionTime
 * seconds. Tick runs a small state machine: one-frame setup states capture the target scale and
 * the step per second, and the following states apply that step each frame until the target is
 * reached.
 */
using UnityEngine;

namespace Game.Entities.Interactable.States
{
    public class MoleState : TapableState
    {
        private enum EState
        {
            AboveAGround,
            Buried,
            Burying,
            Underground,
            Unearthed,
            Unearthing
        }

        private float _stepScale;
        private Vector3 _scale;
        private EState _state;

        public override void OnInteractionStarted()
        {
            base.OnInteractionStarted();
            _state = EState.Buried;
            _scale = transform.localScale;
            // Example: an x scale of 2 with InteractionTime 4 gives a step of 0.5 per second, so
            // burying takes about 4 seconds.
            _stepScale = transform.localScale.x / BalanceSettings.InteractionTime;
        }

        public override void Tick()
        {
            base.Tick();
            switch (_state)
            {
                case EState.Unearthed:
                    // Unearthing always targets scale one, starting from zero.
                    _scale = Vector3.one;
                    _state = EState.Buried;
                    
                    transform.localScale = Vector3.zero;
                    _stepScale = _scale.x / BalanceSettings.InteractionTime;
                    _state = EState.Unearthing;
                    break;
                case EState.Unearthing:
                    transform.localScale += _stepScale * Time.deltaTime * Vector3.one;
                    if (transform.localScale.x >= _scale.x)
                    {
                        transform.localScale = _scale;
                        _state = EState.AboveAGround;
                    }
                    break;
                case EState.Buried:
                    _scale = transform.localScale;
                    _stepScale = transform.localScale.x / BalanceSettings.InteractionTime;
                    _state = EState.Burying;
                    break;
                case EState.Burying:
                    transform.localScale -= _stepScale * Time.deltaTime * Vector3.one;
                    // Stops at 0.01 rather than zero, then restores the saved full scale and stays
                    // in Underground, which Tick leaves unchanged.
                    if (transform.localScale.x <= 0.01f)
                    {
                        transform.localScale = _scale;
                        _state = EState.Underground;
                    }
                    break;
            }
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            // Restores the scale captured when burying began.
            transform.localScale = _scale;
        }

        public override void Enter()
        {
            base.Enter();

            // The grow-in starts on the next Tick.
            _state = EState.Unearthed;
        }
    }
}
