/*
 * On update, passes Toggle to the task-cancel control, then finishes. The control is the task
 * manager that FSMMap passes at SetOption argument index 5.
 */
using Game.FSMCustom.Interfaces;
using Game.Managers.TaskManager;
using HutongGames.PlayMaker;

namespace Game.FSMCustom 
{
    public class CancelToggle : FsmStateAction, ITutorialProvider
    {
        private ITaskCancelControl _taskCancelControl;
        public FsmBool Toggle;

        public override void OnUpdate()
        {
            _taskCancelControl.ToggleCancel(Toggle.Value);
            Finish();
        }

        public void SetOption(params object[] args)
        {
            _taskCancelControl = (ITaskCancelControl)args[5];
        }
    }
}
