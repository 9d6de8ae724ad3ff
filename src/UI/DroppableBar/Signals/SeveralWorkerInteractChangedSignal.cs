/*
 * Message updating the worker count, speed and per-worker factor of a several-worker bar.
 */
using Game.Entities.Interactable.States;

namespace Game.UI.DroppableBar.Signals
{
  public class SeveralWorkerInteractChangedSignal
  {
    public BaseState State;
    public int WorkerCount;
    public float Value;
    public float Speed;
    public float WorkerKoef;
  }
}
