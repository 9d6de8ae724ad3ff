/*
 * Message starting a several-worker bar; Value sets its total time.
 */
using Game.Entities.Interactable.States;

namespace Game.UI.DroppableBar.Signals
{
  public class SeveralWorkerInteractStartSignal
  {
    public BaseState State;
    public int WorkerCount;
    public float Value;
    public float Speed;
    public float WorkerKoef;
  }
}
