/*
 * Shows the dialogue window for DialogueId and passes Finish as the window's callback. The state
 * therefore stays active until the dialogue calls back.
 */
using Game.FSMCustom.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.DialogueWindow;
using HutongGames.PlayMaker;

namespace Game.FSMCustom
{
    [Tooltip("Custom actions"), UIHint(UIHint.Variable)]
    public class OpenDialogue : FsmStateAction, ITutorialProvider
    {
        private WindowManager _windowManager;

        public FsmString DialogueId = new FsmString();

        public override void OnEnter()
        {
            base.OnEnter();
            // Without a window manager, nothing is shown and the action does not finish by itself.
            _windowManager?.Show<DialogueWindow>(new DialogueWindowParams
                {Callback = Finish, Id = DialogueId.Value});
        }

        public void SetOption(params object[] args)
        {
            _windowManager = (WindowManager)args[0];
        }
    }
}
