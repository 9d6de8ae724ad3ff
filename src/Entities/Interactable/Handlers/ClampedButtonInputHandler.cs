/*
 * Makes a press on the target toggle its task: with no task queued one is pushed, otherwise the
 * existing task has its ignore-cancel flag cleared and is cancelled.
 */
using Game.Entities.Worker.Signals;
using Game.Managers.InputManager;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class ClampedButtonInputHandler : InputHandler
    {
        protected override void OnInputDown(InputDownSignal signal)
        {
            // Input is handled when abilities accept it or while the tutorial window is shown.
            if (CheckAbilityInput() || _windowManager.GetWindow<UI.Windows.TutorialWindow.TutorialWindow>().IsShowing())
            {
                if (CheckGameObject(signal.GameObject))
                {
                    // A press during a drag ends the drag first, and the press still toggles the
                    // task afterwards.
                    if (_isDraged)
                    {
                        _signalBus?.Fire(new WorkerDropedSignal());
                    }
                    if (_interactableTarget.IsInteractable())
                    {
                        if (_taskManager.CheckTaskNotDuplicated(_taskTarget))
                        {
                            _taskManager.TryPushTask(_taskTarget, false);
                        }
                        else
                        {
                            // GetTaskForTarget may return null, in which case only the cancel is
                            // attempted.
                            _taskManager.GetTaskForTarget(_taskTarget)?.SetIgnoreCancel(false);
                            _taskManager.TryCancelTask(_taskTarget, true);
                        }
                    }
                }
            }
        }
    }
}
