/*
 * Message that removes the cooldown bar of a state.
 */
#region NAMESPACES

using Game.Entities.Interactable.States;

#endregion

namespace Game.UI.CooldownBar.Signals
{
  public class CooldownStopSignal
  {
    public CooldownState State;
  }
}
