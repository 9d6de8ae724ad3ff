/*
 * Handles a press on this object: with the hammer bonus not started it cancels that bonus and
 * queues a task for the object if interactable and not already queued; with it started it applies
 * the bonus if allowed.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.InputManager;
using Game.UI.Windows.TutorialWindow;

namespace Game.Entities.Interactable.Handlers
{
  public class SelectInputHandler : InputHandler
  {
    protected override void OnInputDown(InputDownSignal signal)
    {
      // Input counts only when ability input is accepted or the tutorial window is showing, and
      // only for this object while no worker is dragged.
      if (CheckAbilityInput() || _windowManager.GetWindow<TutorialWindow>().IsShowing())
      {
        if (CheckGameObject(signal.GameObject))
        {
          if (!_isDraged)
          {
            if (!_isStartHammerBonus)
              _signalBus?.Fire(new CancelBonusSignal { BonusType = BonusType.MultifunctionalHammer });

            if (_isStartHammerBonus)
            {
              // A state controller implementing IIgnoreBonusProvider decides on its own; the
              // hammer provider's availability is asked only when it does not.
              var ignoreBonusProvider = _stateController as IIgnoreBonusProvider;
              var isBonusAllowed = ignoreBonusProvider == null
                ? _hammerBonusProvider.IsAvailableBonus()
                : !ignoreBonusProvider.IsIgnoreHammerBonus();
              if (isBonusAllowed)
                ApplyBonus();
            }
            else if (_interactableTarget.IsInteractable() &&
                     _taskManager.CheckTaskNotDuplicated(_taskTarget))
            {
              _taskManager.TryPushTask(_taskTarget);
            }
          }
        }
      }
    }
  }
}
