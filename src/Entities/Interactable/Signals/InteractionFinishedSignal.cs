/*
 * Empty signal type; subscribers learn only that it fired.
 */
namespace Game.Entities.Interactable.Signals
{
    public class InteractionFinishedSignal
    {
    }
}
