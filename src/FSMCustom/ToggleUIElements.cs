/*
 * On update, shows or hides the cooldown bars according to ToggleCooldownBars, then finishes.
 * CooldownBarManager is resolved from the container at SetOption argument index 7 on each run.
 */
using Game.FSMCustom.Interfaces;
using Game.UI.CooldownBar;
using HutongGames.PlayMaker;
using Zenject;

namespace Game.FSMCustom 
{
    public class ToggleUIElements : FsmStateAction, ITutorialProvider 
    {
        public FsmBool ToggleCooldownBars;
        private DiContainer _container;

        public void SetOption(params object[] args)
        {
            _container = (DiContainer) args[7];
        }

        public override void OnUpdate()
        {
            _container.Resolve<CooldownBarManager>().ToggleVisibility(ToggleCooldownBars.Value);
            Finish();
        }
    }
}
