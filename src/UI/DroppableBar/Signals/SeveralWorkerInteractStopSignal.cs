/*
 * Message that removes the several-worker bar of a state.
 */
using Game.Entities.Interactable.States;

namespace Game.UI.DroppableBar.Signals
{
  public class SeveralWorkerInteractStopSignal
  {
    public BaseState State;
  }
}
