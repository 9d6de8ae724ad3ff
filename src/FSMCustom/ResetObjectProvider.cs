/*
 * Waits until the target's IFastResetProvider reports that a reset is available, then resets it
 * and finishes. OnEnter looks up the provider, and OnUpdate polls it on each update.
 */
using Game.Entities.Interactable.Interfaces;
using HutongGames.PlayMaker;

namespace Game.FSMCustom
{
    [Tooltip("Custom actions"), UIHint(UIHint.Variable)]
    public class ResetObjectProvider : FsmStateAction
    {
        private IFastResetProvider _fastResetProvider;
        public FsmGameObject TargetGameObject = new FsmGameObject();

        public override void OnEnter()
        {
            base.OnEnter();
            if (TargetGameObject.Value != null)
            {
                _fastResetProvider = TargetGameObject.Value.GetComponent<IFastResetProvider>();
            }

            // Without a provider the action finishes here, so OnUpdate does not run against a null
            // provider.
            if (_fastResetProvider == null)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (_fastResetProvider.IsAviabilityReset())
            {
                _fastResetProvider.Reset();
                Finish();
            }
        }
    }
}
