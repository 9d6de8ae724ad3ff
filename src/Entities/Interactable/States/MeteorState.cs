/*
 * Many-tap state that also fires a camera shake signal with a Time of 1 when entered.
 */
using Game.Managers.CameraManager.Signals;
using UnityEngine;

namespace Game.Entities.Interactable.States
{
    public class MeteorState : ManyTapState
    {
        public override void Enter()
        {
            base.Enter();
            _signalBus?.Fire(new CameraShakedSignal
            {
                Time = 1
            });
        }
    }
}
