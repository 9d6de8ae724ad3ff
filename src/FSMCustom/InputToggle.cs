/*
 * On update, enables task prediction when Toggle is true and disables it otherwise, then finishes.
 * The prediction provider is the task manager that FSMMap passes at SetOption argument index 5.
 */
using Game.FSMCustom.Interfaces;
using Game.Managers.TaskManager;
using HutongGames.PlayMaker;

namespace Game.FSMCustom
{
    public class InputToggle : FsmStateAction, ITutorialProvider
    {
        private ITaskPredictionProvider _taskPredictionProvider;
        
        public FsmBool Toggle;

        public override void OnUpdate()
        {
            if (Toggle.Value)
            {
                _taskPredictionProvider.EnablePrediction();
            }
            else
            {
                _taskPredictionProvider.DisablePrediction();
            }
            
            Finish();
        }

        public void SetOption(params object[] args)
        {
            _taskPredictionProvider = (ITaskPredictionProvider)args[5];
        }
    }
}
