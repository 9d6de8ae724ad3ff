/*
 * Fires a CameraShakedSignal with the Time and Force values, which default to 2 and 0.1. The
 * signal goes over the bus from SetOption argument index 3.
 */
using Game.FSMCustom.Interfaces;
using Game.Managers.CameraManager.Signals;
using HutongGames.PlayMaker;
using Zenject;

namespace Game.FSMCustom
{
    
    [Tooltip("Custom actions"), UIHint(UIHint.Variable)]
    public class ShakeCamera : FsmStateAction, ITutorialProvider
    {
        public FsmFloat Time = new FsmFloat( 2f );
        
        public FsmFloat Force = new FsmFloat(0.1f);

        private SignalBus _signalBus;

        public override void OnEnter()
        {
            base.OnEnter();
            // The action finishes in the same call and does not wait for the shake to play.
            _signalBus.Fire(new CameraShakedSignal(){Time = this.Time.Value, Force = this.Force.Value});
            Finish();
        }

        public void SetOption(params object[] args)
        {
            _signalBus = (SignalBus)args[3];
        }
    }
}
