/*
 * Message updating a producing state's worker count and speed for its bar.
 */
#region NAMESPACES

using Game.Entities.Interactable.States;

#endregion

namespace Game.UI.DroppableBar.Signals
{
  public class DroppableProducingChangedSignal
  {
    public BaseState State;
    public int WorkerCount;
    public float Value;
    public float Speed;
  }
}
