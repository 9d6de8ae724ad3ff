/*
 * Enters like the base tap state, then replaces its resource stack with the provided resources and
 * plays a short hop: up 0.3 units over 0.05 s, then through that point back to local zero over 0.2
 * s.
 */
using DG.Tweening;
using Game.Managers.AudioManager;
using Game.Managers.InputManager;
using Game.Managers.TaskManager;
using Game.UI.Hint;
using Game.UI.RoundBar.Signals;
using UnityEngine;

namespace Game.Entities.Interactable.States
{
    public class ResourceAttachTapState : ResourceTapState
    {
        public override void Enter()
        {
            base.Enter();
            
            SetResourceStack(GetProvidedResources());

            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOLocalPath(new[] {Vector3.up*0.3f + transform.localPosition}, 0.05f, PathType.Linear, PathMode.Full3D));
            // The second tween starts after the first and ends at local zero, not at the original
            // local position.
            sequence.Append(transform.DOLocalPath(new[] { Vector3.up*0.3f + transform.localPosition, Vector3.zero}, 0.2f, PathType.Linear, PathMode.Full3D));
        }

        public override void SetResourceStack(ResourceStack[] stack)
        {
            _stack = stack;
        }
    }
}
