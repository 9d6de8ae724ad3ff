/*
 * Empty signal type that carries no data beyond being fired.
 */
namespace Game.Entities.Interactable.Signals
{
    public class StateChangedSignal
    {
    }
}
