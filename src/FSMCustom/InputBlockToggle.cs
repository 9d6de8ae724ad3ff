/*
 * On entering its state, fires an InputToggleSignal carrying Toggle over the signal bus, then
 * finishes. The bus comes from SetOption argument index 3, and listeners of the signal act on the
 * value.
 */
using Game.FSMCustom.Interfaces;
using Game.Managers.InputManager;
using HutongGames.PlayMaker;
using Zenject;

namespace Game.FSMCustom
{
    [Tooltip("Custom actions"), UIHint(UIHint.Variable)]
    public class InputBlockToggle : FsmStateAction, ITutorialProvider
    {
        private SignalBus _signalBus;

        public FsmBool Toggle = new FsmBool();

        public override void OnEnter()
        {
            base.OnEnter();
            
            _signalBus.Fire(new InputToggleSignal { Toggle = Toggle.Value });
            
            Finish();
        }

        public void SetOption(params object[] args)
        {
            _signalBus = (SignalBus)args[3];
        }
    }
}
