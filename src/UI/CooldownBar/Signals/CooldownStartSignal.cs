/*
 * Message that starts a cooldown bar for a state, with its remaining and total time.
 */
#region NAMESPACES

using Game.Entities.Interactable.States;

#endregion

namespace Game.UI.CooldownBar.Signals
{
  public class CooldownStartSignal
  {
    public CooldownState State;
    public float         Time;
    public float         MaxTime;
  }
}
