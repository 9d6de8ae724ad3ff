/*
 * Announces a totem's effect on entry: Enter fires TotemEffectStartedSignal with the TotemType
 * field and the first float parameter of the balance settings.
 */
using Game.Entities.Enums;
using Game.Managers.TotemManager.Signals;

namespace Game.Entities.Interactable.States
{
    public class TotemState : BaseState
    {
        public ETotemType TotemType;

        public override void Enter()
        {
            base.Enter();

            ApplyTotem(TotemType);
        }

        protected virtual void ApplyTotem(ETotemType totemType)
        {
            _signalBus?.Fire(new TotemEffectStartedSignal() { TotemType = TotemType, Value = BalanceSettings.FloatParam0 });
        }
    }
}
