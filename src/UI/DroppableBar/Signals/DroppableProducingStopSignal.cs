/*
 * Message that removes a producing state's bar.
 */
#region NAMESPACES

using Game.Entities.Interactable.States;

#endregion

namespace Game.UI.DroppableBar.Signals
{
  public class DroppableProducingStopSignal
  {
    public BaseState State;
  }
}
