/*
 * Message that starts a producing bar; Value sets its total time and Speed its rate.
 */
#region NAMESPACES

using Game.Entities.Interactable.States;

#endregion

namespace Game.UI.DroppableBar.Signals
{
  public class DroppableProducingStartSignal
  {
    public BaseState State;
    public int WorkerCount;
    public float Value;
    public float Speed;
  }
}
