/*
 * Signal carrying only the AI facade it concerns, in a public field.
 */
using Game.Systems.AISystem.Interfaces;

namespace Game.Entities.Worker.Signals
{
    public class WorkerDragedSignal
    {
        public IAIFacade Facade;
    }
}
